/*
 * Stores screen settings as XML in a file under the common data directory. Load reads the file and
 * falls back to default settings on any error, and when the directory or file is missing it first
 * writes a default file. Save and Load wrap the private SaveSettings and LoadSettings, which work
 * on any object by its type. They report failures through the log and through a false or null
 * result.
 */
using SecurOs.Common;
using SecurOsModels.ConfigModels;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SecurOs.LocalSettings
{
    static class PolyscreenSettingsFactory
    {

        static readonly string FILE_NAME = "PolyscreenSettings.xml";

        internal static string FileDir => DriverConst.CommonDataDir;

        /// <summary>
        /// Creates the target directory if it is missing, then overwrites the file in UTF-8 and
        /// returns true only when serialization completed. A serialization error is logged and
        /// gives false, but errors creating the directory or opening the file escape to the caller.
        /// </summary>
        private static bool SaveSettings(object obj, string filename)
        {
            bool isSaved = false;

            var fileDir = Path.GetDirectoryName(filename);

            if (!Directory.Exists(fileDir))
                Directory.CreateDirectory(fileDir);

            using (var sw = new StreamWriter(filename, false, Encoding.UTF8))
            {
                try
                {
                    var ns = new XmlSerializerNamespaces();
                    ns.Add("", ""); //убираем стандартный набор неймспейсов
                    var serializer = new XmlSerializer(obj.GetType());
                    serializer.Serialize(sw, obj, ns);
                    isSaved = true;
                }
                catch (Exception e)
                {
                    Logger.WriteEntry(e.Message + e.StackTrace + e.InnerException, LoggerMsgLevel.Release);
                }
                finally
                {
                    sw.Close();
                }
            }

            return isSaved;
        }

        private static object LoadSettings(Type type, string filename)
        {
            object obj = null;
            // The reader is opened outside the try, so a missing file or directory throws on to
            // Load. A deserialization error is logged and leaves obj null.
            using (var sr = new StreamReader(filename, Encoding.UTF8))
            {
                try
                {
                    var serializer = new XmlSerializer(type);
                    obj = serializer.Deserialize(sr);
                }
                catch (Exception e)
                {
                    Logger.WriteEntry(e.Message + e.StackTrace + e.InnerException, LoggerMsgLevel.Release);
                }
                finally
                {
                    sr.Close();
                }


            }

            return obj;
        }

        internal static bool Save(PolyscreenSettings polyscreen)
        {
            string fileSettings = Path.Combine(FileDir, FILE_NAME);
            try
            {
                return SaveSettings(polyscreen, fileSettings);
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + ex.StackTrace + ex.InnerException, LoggerMsgLevel.Release);
                return false;
            }

        }

        internal static PolyscreenSettings Load()
        {
            string fileSettings = Path.Combine(FileDir, FILE_NAME);
            try
            {
                // A null result comes from a logged deserialization error; it falls through to
                // fresh defaults and leaves the unreadable file in place.
                var res = LoadSettings(typeof(PolyscreenSettings), fileSettings) as PolyscreenSettings;
                if (res != null)
                    return res;
            }
            catch (DirectoryNotFoundException)
            {
                // Only a missing path rewrites the file, and the object returned is a separate
                // default instance, not the one that was saved.
                Save(new PolyscreenSettings());
            }
            catch (FileNotFoundException)
            {
                Save(new PolyscreenSettings());
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + ex.StackTrace + ex.InnerException, LoggerMsgLevel.Release);
            }

            return new PolyscreenSettings();
        }


    }
}
