using System;
using System.IO;
using System.Reflection;

namespace SecurOsGuiHost
{
    /// <summary>
    /// Журнал процесса окна конфигурации: файл за каждый день в папке рядом со сборкой
    /// </summary>
    internal static class Logger
    {
        private static readonly object LockObj = new object();

        private static string DirPath =>
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SecurOsGuiHostLog");

        internal static void WriteEntry(string message, LoggerMsgLevel messageLevel = LoggerMsgLevel.Release)
        {
            // Only levels up to Release are written, as in the driver's log.
            if (messageLevel > LoggerMsgLevel.Release)
                return;
            try
            {
                lock (LockObj)
                {
                    Directory.CreateDirectory(DirPath);
                    File.AppendAllText(Path.Combine(DirPath, "SecurOsGuiHost_" + DateTime.Now.ToString("yyyy.MM.dd") + ".log"),
                        DateTime.Now.ToString("dd.MM.yyyy H:mm:ss:fff") + " Уровень сообщения: " + messageLevel + "\r\n" + message + "\r\n\r\n");
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
