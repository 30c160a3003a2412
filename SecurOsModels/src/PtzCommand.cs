namespace SecurOsModels
{
    /// <summary>
    /// Команда управления PTZ камерой
    /// </summary>
    public enum PtzCommand
    {
        Up,
        Down,
        Left,
        Right,
        Up_Left,
        Up_Right,
        Down_Left,
        Down_Right,
        Zoom_in,
        Zoom_out,
        Stop
    }
}
