namespace SecurOsModels
{
    /// <summary>
    /// Состояние видеосервера. Имена одного состояния, взятые из разных частей кода, делят одно значение.
    /// </summary>
    public enum RegistratorState
    {
        Unknown = 0,
        RegistratedWork = 1,
        Connected = RegistratedWork,
        RegistratedNoWork = 2,
        ConnectionFailed = RegistratedNoWork,
        Trouble = RegistratedNoWork,
        NotRegistrated = 3,
        ConnectError = NotRegistrated,
        ServerConnectError = NotRegistrated,
        Disconnected = NotRegistrated,
        Undefined = 4,
        Disconnect = Undefined,
        PasswordIncorrect = 5,
        AuthError = PasswordIncorrect,
        Online = 6,
        Connecting = 7,
        Disconnecting = 8,
        CheckingVideoLost = 9,
        VideoLost = 10
    }

    /// <summary>
    /// Состояние камеры. Имена одного состояния, взятые из разных частей кода, делят одно значение.
    /// </summary>
    public enum CameraState
    {
        Unknown = 0,
        Unavailable = Unknown,
        CameraOffline = Unknown,
        Undefined = Unknown,
        Normal = 1,
        Connected = Normal,
        CameraOnline = Normal,
        Motion = 2,
        VideoMotionDetected = Motion,
        CameraMotion = Motion,
        Alarmed = Motion,
        VideoLost = 3,
        NoVideo = VideoLost,
        CameraReconfiguration = VideoLost,
        Disconnected = VideoLost,
        VideoRestore = 4,
        AlarmDetached = 5
    }
}
