namespace Quadato.EC.Contracts
{
    /// <summary>Base class for shared objects.</summary>
	public class BaseData
	{
		private int m_nVersion;

		/// <summary>ctor.</summary>
		public BaseData()
		{
			m_nVersion = 0;
		}

		/// <summary>ctor.</summary>
		/// <param name="nVersion">value for version.</param>
		public BaseData(int nVersion)
		{
			Version = nVersion;
		}
		/// <summary>Version information.</summary>
		public int Version
		{
			get { return m_nVersion; }
			set { m_nVersion = value; }
		}
	}
}
