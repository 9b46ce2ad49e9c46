/*
 * Data shapes for the viewer: ECloudAppInfo is the COM-visible app record read from service JSON,
 * and ECloudSlotData holds the app id assigned to a named slot, empty by default.
 */
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ECloudAppInfo
	{
		public string id
		{
			get;
			set;
		}

		public string name
		{
			get;
			set;
		}

		public string image
		{
			get;
			set;
		}

		public string module
		{
			get;
			set;
		}

		public int minBuildNr
		{
			get;
			set;
		}

		public int instCount
		{
			get;
			set;
		}

		public string url
		{
			get;
			set;
		}
	}

	public class ECloudSlotData
	{
		public ECloudSlotData()
		{
			this.Id = "";
		}

		public string Id { get; set; }
	}
}
