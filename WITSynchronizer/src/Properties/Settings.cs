namespace WITSynchronizer.Properties
{
    using System.Configuration;

    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The address of the last Team Foundation Server connected through the dialog.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TFSURL
        {
            get { return (string)this["TFSURL"]; }
            set { this["TFSURL"] = value; }
        }
    }
}
