/*
 * Collects the driver's fixed identifiers, display names, process and pipe names, and file system
 * locations that are computed once at type initialization. Data paths are rooted in the user's
 * local application data folder, while the client's folder is resolved relative to the directory
 * of the executing assembly. Two filter lists name the camera event kinds of interest, with a
 * separate list for plate recognition.
 */
using System.Collections.Generic;
using SecurOs.Messages.Messages.Commands;

namespace SecurOs.Common
{
    internal static class DriverConst
    {
        /// <summary>
        /// These are expression-bodied properties that return the same constant on each read, while
        /// the members with = are static fields set once.
        /// </summary>
        internal static int DriverId => 376;
        internal static uint CamLicenseId => 56;
        internal static uint AnalyticLicenseId = 81;
        internal static string DriverName => "Бастион-2 - SecurOS";
        internal static string DriverShortName = "SecurOs";
        internal static string ActionListName => "Драйвер видео \"SecurOS\"";
        internal static string ClientArgsHost => "-DriverHost";
        internal static string ClientArgsNormal => "-Normal";
        internal static string ClientProcessName => "UniversalClient";
        internal static string GuiProcessName = "SecurOsGuiHost";
        internal static DriverType Driver => DriverType.SecurOs;

        /// <summary>
        /// Static fields initialize in textual order, so DirUp and AppLocalDir must stay above the
        /// paths built from them, or those paths would be computed from null. DirUp is ".." plus
        /// the separator.
        /// </summary>
        private static readonly string DirUp = $"..{System.IO.Path.DirectorySeparatorChar}";
        public static readonly string AppLocalDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        public static readonly string AppDataDir = System.IO.Path.Combine(AppLocalDir, "ES-prom", "Bastion2", "Video", DriverShortName);
        
        public static readonly string CommonDataDir = System.IO.Path.Combine(AppLocalDir, "ES-prom", "Bastion2", "Video", "Common");
        public static readonly string SplSrcFilePath = System.IO.Path.Combine(CommonDataDir, "PolyscreenSettings.xml");

        public static readonly string ClientDataDir = System.IO.Path.Combine(AppLocalDir, "ES-prom", "Video", ClientProcessName);
        /// <summary>
        /// Appends a separator, "..", another separator and the client process name to the
        /// assembly's folder. An assembly in X\Driver therefore gives X\Driver\..\UniversalClient,
        /// a sibling folder of the driver's.
        /// </summary>
        public static readonly string ClientDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) 
            + $"{System.IO.Path.DirectorySeparatorChar}{DirUp}{ClientProcessName}";
        public static readonly string ClientFullPath = System.IO.Path.Combine(ClientDir, $"{ClientProcessName}.exe");

        public static readonly string UniversalClientPipeName = "UniversalClient.Pipe";
        public static readonly string UniversalHostPipeName = "UniversalClientHost.Pipe";

        public static readonly List<string> DependencyList = new List<string> { "System.Net.Http.Formatting", "Newtonsoft.Json" };

        public static readonly List<string> CamEventsFilter = new List<string> { "VCA_EVENT", "EVENT", "ARMED", "DISARMED", "ATTACH", "DETACH", "MD_START", "REC", "REC_STOP" };
        public static readonly List<string> LprCamEventsFilter = new List<string> { "CAR_LP_RECOGNIZED" };
        /// <summary>
        /// The Global prefix places the mutex in the machine-wide namespace, so it is visible
        /// across user sessions.
        /// </summary>
        public static string StartUcMutexName => @"Global\{F1DE5980-5E62-4653-9716-27E6FA1E6BC3}";
    }
}
