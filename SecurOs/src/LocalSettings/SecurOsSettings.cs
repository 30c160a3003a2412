/*
 * Holds the driver and screen settings together; the constructor gives both parts non-null
 * defaults, which callers can replace through the setters.
 */
using SecurOsModels.ConfigModels;

namespace SecurOs.LocalSettings
{
    public class SecurOsSettings
    {
        public SecurOsSettings()
        {
            DriverSettings = new DriverSettings();
            ScreenSettings = new PolyscreenSettings();
        }

        public DriverSettings DriverSettings { get; set; }

        public PolyscreenSettings ScreenSettings { get; set; }
    }
}
