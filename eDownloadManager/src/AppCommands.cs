/*
 * The window's commands, bound in MainWindow's constructor and named by the XAML buttons.
 */
using System.Windows.Input;

namespace eDownloadManager
{
    public static class AppCommands
    {
        /// <summary>
        /// Each command is created once with its name and owner type, so every binding and every
        /// XAML reference uses the same instance.
        /// </summary>
        public static RoutedCommand Exit { get; } = new RoutedCommand("Exit", typeof(AppCommands));
        /// <summary>
        /// Help is the only command with an input gesture, so F1 invokes it from the keyboard; the
        /// others fire only through an element or code that names them.
        /// </summary>
        public static RoutedCommand Help { get; } = new RoutedCommand("Help", typeof(AppCommands), new InputGestureCollection { new KeyGesture(Key.F1) });
        public static RoutedCommand SelectDownloadFolder { get; } = new RoutedCommand("SelectDownloadFolder", typeof(AppCommands));
        public static RoutedCommand SelectInstallFolder { get; } = new RoutedCommand("SelectInstallFolder", typeof(AppCommands));
        public static RoutedCommand Start { get; } = new RoutedCommand("Start", typeof(AppCommands));
        public static RoutedCommand UpdateComponents { get; } = new RoutedCommand("UpdateComponents", typeof(AppCommands));
    }
}
