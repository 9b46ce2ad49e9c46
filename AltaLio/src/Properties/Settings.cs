namespace AltaLio.Properties
{
    /// <summary>
    /// The part's settings.
    /// </summary>
    internal sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        /// <summary>
        /// Marks the pages and planning segments the generator creates (property "auto created info").
        /// </summary>
        public int PAGE_CREATED_BY_EEC { get { return 2; } }
    }
}
