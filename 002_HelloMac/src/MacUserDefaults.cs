/*
 * Exposes two app settings stored in the standard user defaults through one shared instance. Each
 * setter writes its value and then synchronizes, so the change is saved straight away.
 */
using Foundation;

namespace Hello_Mac
{
    /// <summary>
    /// The app's settings kept in the standard user defaults.
    /// </summary>
    public class MacUserDefaults
    {
        const string __DefaultSiteUrlKey = "defaultSiteUrl";

        public static MacUserDefaults Instance { get; } = new MacUserDefaults();

        public NSUserDefaults UserDefaults
        {
            // Fetched again on each access, not cached.
            get { return NSUserDefaults.StandardUserDefaults; }
        }

        /// <summary>
        /// True once the licence has been accepted.
        /// </summary>
        public bool AppFirstRun
        {
            // BoolForKey gives false when the key is absent, so fresh defaults read as false.
            get { return UserDefaults.BoolForKey(LicenseInfo.__FirstRunKey); }
            set
            {
                UserDefaults.SetBool(value, LicenseInfo.__FirstRunKey);
                UserDefaults.Synchronize();
            }
        }

        public string DefaultSiteUrl
        {
            // StringForKey gives null when no address has been stored yet.
            get { return UserDefaults.StringForKey(__DefaultSiteUrlKey); }
            set
            {
                UserDefaults.SetString(value, __DefaultSiteUrlKey);
                UserDefaults.Synchronize();
            }
        }
    }
}
