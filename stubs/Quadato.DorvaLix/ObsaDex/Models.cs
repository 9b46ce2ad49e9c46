// Host stand-in: the setting models of the host's dialog framework (not the real platform). A model holds one
// value as text ("Value", bindable), loaded from and saved to a host setting; it reaches its dialog through the
// dialog component.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;

namespace Quadato.ObsaDex.WPF.Models
{
    /// <summary>A value kept in memory only.</summary>
    public partial class EnfTreeModelTransient : IEnfModel, INotifyPropertyChanged
    {
        private readonly IDialogComponent m_component;
        private string m_value = "";
        protected string m_loaded = "";

        public EnfTreeModelTransient(IDialogComponent component)
        {
            m_component = component;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ReadOnly { get; set; }

        public virtual string Value
        {
            get { return m_value; }
            set
            {
                m_value = value ?? "";
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public string Default { get { return ""; } }

        public object GetUserControl()
        {
            var component = m_component as DialogComponent;
            return component != null ? component.Dialog : null;
        }

        public virtual void Load() { m_loaded = Value; }
        public void Reload() { Load(); }
        public virtual void Save() { m_loaded = Value; }
        public bool CanSet() { return !ReadOnly; }
        public bool CanGetDefault() { return false; }
        public bool CanStartEdit() { return !ReadOnly; }
        public bool IsModified() { return Value != m_loaded; }
        public bool IsMultilanguage() { return false; }
        public bool Translate() { return false; }
        public bool DeleteTranslations() { return false; }
        public bool StartEditMultilanguageDialog() { return false; }

        public bool InsertPathVariable(int iStart, int iEnd, out int iCursor)
        {
            iCursor = 0;
            return false;
        }
    }

    /// <summary>One value of a host setting.</summary>
    public partial class EnfTreeModelSetting : EnfTreeModelTransient
    {
        protected readonly string m_strName;
        protected readonly int m_nIndex;

        public EnfTreeModelSetting(string strName, int nIndex, IDialogComponent component) : base(component)
        {
            m_strName = strName;
            m_nIndex = nIndex;
        }

        public override void Load()
        {
            Value = new Settings().GetStringSetting(m_strName, m_nIndex);
            m_loaded = Value;
        }

        public override void Save()
        {
            new Settings().SetStringSetting(m_strName, Value, m_nIndex);
            m_loaded = Value;
        }
    }

    /// <summary>The schemes kept below a settings node: the child node names, shown by their "Name" setting when set.</summary>
    public partial class EnfTreeModelSchemeList
    {
        private readonly string m_strNode;

        public EnfTreeModelSchemeList(string strNode, IDialogComponent component)
        {
            m_strNode = strNode;
        }

        /// <summary>Scheme node name → name shown.</summary>
        public Dictionary<string, string> GetSchemes()
        {
            var names = new StringCollection();
            var node = new SettingNode(m_strNode);
            node.GetListOfNodes(ref names, false);
            return names.Cast<string>().ToDictionary(n => n, n =>
            {
                string shown = node.GetStringSetting(n + ".Name", 0);
                return shown.Length > 0 ? shown : n;
            });
        }

        public List<string> Items
        {
            get { return GetSchemes().Values.ToList(); }
        }
    }

    /// <summary>A setting holding a scheme node name, shown (Value) by the scheme's shown name.</summary>
    public partial class EnfTreeModelSettingLookup : EnfTreeModelSetting
    {
        private EnfTreeModelSchemeList m_lookup;

        public EnfTreeModelSettingLookup(string strName, int nIndex, IDialogComponent component) : base(strName, nIndex, component)
        {
        }

        public void SetLookupModel(EnfTreeModelSchemeList lookup)
        {
            m_lookup = lookup;
        }

        /// <summary>The scheme node name behind the value shown.</summary>
        public string GetOriginalValue()
        {
            if (m_lookup == null)
                return Value;
            foreach (var scheme in m_lookup.GetSchemes())
                if (scheme.Value == Value)
                    return scheme.Key;
            return Value;
        }

        public override void Load()
        {
            base.Load();
            string shown;
            if (m_lookup != null && m_lookup.GetSchemes().TryGetValue(Value, out shown))
                Value = shown;
            m_loaded = Value;
        }

        public override void Save()
        {
            new Settings().SetStringSetting(m_strName, GetOriginalValue(), m_nIndex);
            m_loaded = Value;
        }
    }
}
