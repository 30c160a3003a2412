/*
 * Integer command codes sent to a camera, kept as named constants; only these seven codes are
 * defined here.
 */
namespace SecurOs
{
    /// <summary>
    /// Код команды, передаваемой на камеру
    /// </summary>
    public static class CamActionCode
    {
        public const int ShowArchive = 87;
        public const int SelectCam = 23;
        public const int ShowPtz = 88;
        public const int StartRecord = 41;
        public const int StopRecord = 45;
        public const int RecordFragment = 49;
        public const int CallPtz = 86;
    }
}
