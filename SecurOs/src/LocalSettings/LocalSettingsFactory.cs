/*
 * Loads and saves the program's settings in two places: driver settings as JSON beside the
 * executing assembly, and screen settings through PolyscreenSettingsFactory. LoadSettings and
 * SaveSettings combine both parts into one SecurOsSettings object. Reads and writes of the driver
 * file go through one lock. A missing or unreadable driver file yields default settings instead of
 * an exception.
 */
using System.IO;
using System.Reflection;
using SecurOs.Common;
using SecurOsModels.ConfigModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SecurOs.LocalSettings
{
	public static class LocalSettingsFactory
	{
		private static readonly string FileSettingsPath =
		    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SecurOsSettings.json");

		private static readonly object SettingsLockObj = new object();

		private static DriverSettings LoadDriverSettings()
		{
			try
			{
			    // A missing file is first written with defaults. If that write fails,
			    // SaveDriverSettings rethrows, the catch below logs the error a second time, and
			    // defaults are still returned.
			    if (!File.Exists(FileSettingsPath))
			    {
			        SaveDriverSettings(new DriverSettings());
                    return new DriverSettings();
			    }

                lock (SettingsLockObj)
			    {
			        // Any parse or read error falls to the catch below, which logs it and returns
			        // defaults.
			        return JObject.Parse(File.ReadAllText(FileSettingsPath)).ToObject<DriverSettings>();
			    }
			}
			catch (System.Exception ex)
			{
				(ex.Message + ex.StackTrace + ex.InnerException).SendDebugMessage();
				Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
				return new DriverSettings();
			}
		}

		public static SecurOsSettings LoadSettings()
		{
			return new SecurOsSettings
			{
				DriverSettings = LoadDriverSettings(),
				ScreenSettings = PolyscreenSettingsFactory.Load()
			};

		}

		public static void SaveSettings(SecurOsSettings settings)
		{
			// The driver file is written first, so if that save throws, the screen settings are
			// not saved.
			SaveDriverSettings(settings.DriverSettings);
            PolyscreenSettingsFactory.Save(settings.ScreenSettings);
		}

		private static void SaveDriverSettings(DriverSettings settings)
		{
			try
			{
				lock (SettingsLockObj)
				{
					using (var writer = new StreamWriter(FileSettingsPath))
					{
						var serializer = JsonSerializer.Create();
						serializer.Serialize(writer, settings);
					}
				}
				
			}
			catch (System.Exception ex)
			{
				(ex.Message + ex.StackTrace + ex.InnerException).SendDebugMessage();
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
                throw;
			}
		}
	}
}
