/*
 * Groups fixed integer codes as const fields in static classes, plus a two-value rotation enum.
 * None of it holds state or logic.
 */
using System.Windows;

namespace SecurOsGuiHost.Config.Common
{
    /// <summary>
    /// These values are public const, so C# copies them into every assembly that references them.
    /// Changing one means rebuilding those assemblies too.
    /// </summary>
    public static class DriverActionCode
    {
        public const int ShowConfig = 1;
        public const int ShowAll = 2;
        public const int SelectAll = 3;
        public const int CloseAll = 4;
        public const int PlayArchive = 87;
    }
    public static class DevIconState
    {
        public const int Normal = 1;
        public const int Not = 2;
        public const int NotActive = 3;
        public const int Alarm = 4;
        public const int Trouble = 5;
        public const int Active = 34;
    }
    public static class CamMsgCode
    {
        public const int Normal = 0;
        public const int Motion = 1;
        public const int VideoLost = 2;
        public const int VideoRestore = 3;
        public const int Unknown = 4;
    }
    public static class DvrActionCode
    {
        public const int UserAction = 89;
    }
    /// <summary>
    /// Cw is 0, so default(RotateDirection) and any unset field of this type are Cw.
    /// </summary>
    public enum RotateDirection
    {
        Cw = 0,
        Ccw = 1,
    }
}
