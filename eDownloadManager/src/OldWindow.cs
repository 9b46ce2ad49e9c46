/*
 * Exposes a stored handle unchanged through an explicitly implemented IWin32Window.Handle,
 * reachable only via the interface.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace eDownloadManager
{
	public class OldWindow : IWin32Window
	{
		private IntPtr _handle;
		public OldWindow(IntPtr handle)
		{
			_handle = handle;
		}

		#region IWin32Window Members

		IntPtr IWin32Window.Handle
		{
			get { return _handle; }
		}

		#endregion
	}
}
