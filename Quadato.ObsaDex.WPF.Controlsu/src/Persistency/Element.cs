/*
 * Holds one element's named string properties and copies them to and from a hierarchical settings
 * store under dotted node paths of the form start.UId.propertyName. Save writes each property as
 * its own string setting, and Load lists the settings under start.UId and rebuilds Property
 * entries from them, so the two make a round trip through the same path scheme.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Quadato.DorvaLix.Base;
namespace Quadato.ObsaDex.WPF.Controls.Persistency
{
    public class Element
    {
            /// <summary>
            /// Key segment under the start node; ElementStatePersistency also uses it as its
            /// lookup-table key.
            /// </summary>
            public string UId;
            public List<Property> Properties = new List<Property>();

            public void Save(string strStartNode) 
            {
                Settings mSetting = new Settings();
                String strUIDNode = strStartNode + "." + UId;
                foreach(Property property in Properties) 
                {
                    String strPropertyName = property.Name;
                    // A dot would split the name into extra path levels, so dots are stored as
                    // '@'; e.g. 'Grid.Row' is written to node start.UId.Grid@Row.
                    strPropertyName = strPropertyName.Replace(".", "@");
                    String strPropertyValueNode = strUIDNode + "." + strPropertyName; 
                    mSetting.AddStringSetting (strPropertyValueNode, new String[0], new String[0], ISettings.CreationFlag.Insert);
                    mSetting.SetStringSetting (strPropertyValueNode, property.Value, 0);    
                }
            }

            public void Load(string strStartNode)
            {
                Settings mSetting = new Settings();
                SettingNode mNode = new SettingNode(strStartNode + "." + UId);
                StringCollection mSettingNames = new StringCollection();
                mNode.GetListOfAllSettings (ref mSettingNames, false);

                EplAssert mAssert = new EplAssert();
                foreach(String strSettingName in mSettingNames)
                {
                    String strName = strSettingName;
                    // Reverses the '@' substitution from Save. Loaded entries are appended to
                    // Properties, which is not cleared first.
                    strName = strName.Replace("@", ".");
                    Property property = new Property();
                    property.Name = strName;
                    property.Value = mNode.GetStringSetting(strSettingName, 0);
                    Properties.Add(property);
                }
            }
    }

    public class Property 
    {
        public string Name;
        public String Value;
    }
}
