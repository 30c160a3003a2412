/*
 * Appends text entries to a per-day log file in a folder beside this assembly, skipping messages
 * above the Release level. Before each write it checks that the drive holding the assembly has at
 * least 10 MB free. If not, the message is dropped and ReleaseDiskSpace deletes one older log file
 * instead. Every exception inside WriteEntry is caught and ignored, so logging does not throw to
 * its callers.
 */
using System;
using System.IO;
using System.Reflection;

namespace SecurOs
{
    static class Logger
    {
        //Текущий пусть (директория где находится dll)
        private static string exePath =
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        //Уровень логирования меньший или равный которому будут записваться сообщения
        private static LoggerMsgLevel logLevel;

        //Минимальный объём памяти необходимый для записи сообщения
        private static int minMemoryValue = 10;

        //Производить ли инициализацию
        private static bool isInit = false;

        //Дравер(драйвер)(Dvr)
        private static readonly string Dvr = "SecurOs";

        //Папка для логов
        private static readonly string FolderName = Dvr + "Log";

        //Имя файла
        private static string FileName => Dvr + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".log";

        //Путь до папки с логами
        private static string DirPath => Path.Combine(exePath, FolderName);

        //Полный путь (включая имя файла)
        private static string FullPath => Path.Combine(DirPath, FileName);

        /// <summary>
        /// The first call fixes the threshold at Release and the free-space minimum at 10 MB;
        /// messages whose level value is above Release return at once.
        /// </summary>
        public static void WriteEntry(string Message, LoggerMsgLevel messageLevel = LoggerMsgLevel.Release)
        {
            if (isInit == false)
            {
                logLevel = LoggerMsgLevel.Release;
                minMemoryValue = 10;
                isInit = true;
            }

            if (messageLevel > logLevel)
                return;

            try
            {
                // Chooses between writing and freeing space; the current message is not retried
                // after space is released.
                if (isMemoryEnough(minMemoryValue))
                {
                    // Both branches write the same entry, and the else branch first creates the
                    // missing folder.
                    if (Directory.Exists(DirPath))
                    {
                        // Opens in append mode; FileName contains the current date, so entries
                        // written after midnight go to a new file.
                        using (StreamWriter OutputFile = new StreamWriter(FullPath, true))
                        {
                            // The header holds a timestamp to the millisecond, the level and
                            // Environment.UserName, and is followed by the message and blank
                            // lines.
                            OutputFile.WriteLine(DateTime.Now.ToString("dd.MM.yyyy H:mm:ss:fff") +
                                                 " Уровень сообщения: " +
                                                 messageLevel.ToString() + " Пользователь: " +
                                                 Environment.UserName);
                            OutputFile.WriteLine(Message + "\r\n");
                            OutputFile.WriteLine("\r\n");
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(DirPath);

                        using (StreamWriter OutputFile = new StreamWriter(FullPath, true))
                        {
                            OutputFile.WriteLine(DateTime.Now.ToString("dd.MM.yyyy H:mm:ss:fff") +
                                                 " Уровень сообщения: " +
                                                 messageLevel.ToString() + " Пользователь: " +
                                                 Environment.UserName);
                            OutputFile.WriteLine(Message + "\r\n");
                            OutputFile.WriteLine("\r\n");
                        }
                    }
                }
                else
                {
                    ReleaseDiskSpace();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Reads each file name's part between the last "_" and ".log" as three dot-separated
        /// numbers and keeps the smallest, comparing the first number, then the second, then the
        /// third. Names that don't parse are skipped.
        /// </summary>
        public static void ReleaseDiskSpace()
        {
            var firstIteration = true;
            var minDay = 0;
            var minMonth = 0;
            var minYear = 0;

            var allFiles = Directory.GetFiles(DirPath);

            foreach (var path in allFiles)
            {
                var i = path.LastIndexOf("_");
                var j = path.LastIndexOf(".log");
                string[] pathSplit;

                if (i != -1 && j != -1)
                {
                    pathSplit = path.Substring(i + 1, j - i - 1).Split('.');

                    var day = -1;
                    var month = -1;
                    var year = -1;

                    if (!Int32.TryParse(pathSplit[0], out day) || !Int32.TryParse(pathSplit[1], out month) || !Int32.TryParse(pathSplit[2], out year))
                        continue;

                    // The first parsed file seeds the minimum.
                    if (firstIteration)
                    {
                        firstIteration = false;
                        minDay = day;
                        minMonth = month;
                        minYear = year;
                        continue;
                    }
                    if (day < minDay)
                    {
                        minDay = day;
                        minMonth = month;
                        minYear = year;
                    }
                    if (day == minDay)
                    {
                        if (month < minMonth)
                        {
                            minMonth = month;
                            minYear = year;
                        }
                        if (month == minMonth && year < minYear)
                            minYear = year;
                    }
                }
            }

            // Deletion is attempted when the folder holds more than one file or no name parsed;
            // only a file whose rebuilt name exists is removed.
            if (firstIteration || allFiles.Length > 1)
            {
                // Rebuilds the name with the first number padded to four digits and the others to
                // two, the same digit layout as the yyyy.MM.dd in FileName.
                var filename = Dvr + "_" + minDay.ToString("0000") + "." + minMonth.ToString("00") + "." +
                               minYear.ToString("00") + ".log";
                var filePath = Path.Combine(DirPath, filename);

                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        private static bool isMemoryEnough(int minMemoryValue)
        {
            // The 10 MB minimum becomes 10 × 1024 × 1024 = 10,485,760 bytes; the long literals
            // keep the product in 64-bit arithmetic.
            var minMemoryValueInBytes = minMemoryValue * 1024L * 1024L;

            // The first three characters of the assembly path, such as "C:\", are compared
            // case-insensitively with each drive's root name.
            var dirDisk = exePath.Substring(0, 3);

            var drives = DriveInfo.GetDrives();
            // If no drive root matches, for example with a UNC path, the loop ends and the method
            // returns false.
            foreach (var drive in drives)
            {
                if (drive.Name.ToLower().Equals(dirDisk.ToLower()))
                {
                    if (drive.AvailableFreeSpace >= minMemoryValueInBytes)
                    {
                        //в хранилище хватает памяти для сохранения данных
                        return true;
                    }

                    //в хранилище НЕ хватает памяти для сохранения данных
                    return false;
                }
            }

            //произошла ошибка
            return false;
        }
    }
}
