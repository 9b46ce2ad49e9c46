using System.Collections.Generic;

namespace Quadato.EC.Contracts.Macro
{
    /// <summary cref="BaseData">ValueSet data</summary>
    public class ValueSet : BaseData
	{
		private string						m_sName;
		private Dictionary<string, string>	m_dictNameToValue;

		/// <summary>Name of the value set.</summary>
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		/// <summary>Returns the stored name and value pairs.</summary>
		public Dictionary<string, string> NameToValueDictionary
		{
			get { return m_dictNameToValue; }
			set { m_dictNameToValue = value; }
		}
	}
}
