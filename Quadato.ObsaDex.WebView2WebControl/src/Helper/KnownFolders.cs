/*
 * Resolves a known folder's path through shell32's SHGetKnownFolderPath and falls back to the
 * Downloads folder under the user profile.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Quadato.ObsaDex.WebView2WebControl.Helper
{
    public enum KnownFolder
    {
        Downloads
    }

    /// <summary>
    /// Paths of the user's Windows known folders.
    /// </summary>
    public static class KnownFolders
    {
        private static readonly Guid DownloadsFolderId = new Guid("374DE290-123F-4565-9164-39C4925E467B");

        /// <summary>
        /// The folder's path; %USERPROFILE%\Downloads when Windows cannot tell it.
        /// </summary>
        public static string GetPath(KnownFolder knownFolder)
        {
            try
            {
                // Always asks for DownloadsFolderId, whatever knownFolder is. Flags 0 and a zero
                // token query the current user.
                return SHGetKnownFolderPath(DownloadsFolderId, 0, IntPtr.Zero);
            }
            catch (Exception)
            {
                // Reached when the shell call fails, because PreserveSig = false turns a failed
                // HRESULT into an exception.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
        private static extern string SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken);
    }
}
