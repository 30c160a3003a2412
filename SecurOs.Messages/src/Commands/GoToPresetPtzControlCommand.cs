/*
 * Moves a camera to a stored preset: RegistratorIP and the credentials pick the device,
 * CameraIndex the camera and PresetNum the preset, all sent without waiting for a reply.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда перемещения камеры на заданный пресет
    /// </summary>
    public class GoToPresetPtzControlCommand : InputCommandBase
    {
        public GoToPresetPtzControlCommand()
        {
            Commands = CommandsType.GoToPresetPtzControl;
            CommandType = MessageCommandType.NoResponse;
        }

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            get => CommandsHelper.GetDictionaryParam(this);
        }

        public string RegistratorIP { get; set; }
        public int? CameraIndex { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Nullable, so an unset preset number stays null rather than becoming preset zero.
        /// </summary>
        public int? PresetNum { get; set; }
    }
}
