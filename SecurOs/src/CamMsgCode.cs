namespace SecurOs
{
    /// <summary>
    /// Код сообщения от камеры
    /// </summary>
    public static class CamMsgCode
    {
        /// <summary>
        /// Codes for messages coming from a camera.
        /// </summary>
        public const int Normal = 0;
        public const int Motion = 1;
        public const int VideoLost = 2;
        public const int VideoRestore = 3;
        public const int Unknown = 4;
    }
}
