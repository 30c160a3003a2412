/*
 * Sends a PTZ control action for one camera: CameraIndex picks the camera, Speed the movement
 * rate, and PtzControl, a PtzCommand from SecurOsModels, the action itself. No reply is requested,
 * and the parameters are read from the properties through CommandsHelper.
 */
using SecurOsModels;
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// Команда исполнения ПТЗ команд
    /// </summary>
    public class ExecutePtzCommand : InputCommandBase
    {
        #region Constructors

        public ExecutePtzCommand()
        {
            Commands = CommandsType.ExecutePtzCommand;
            CommandType = MessageCommandType.NoResponse;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get; set; }

        /// <summary>
        /// Скорость перемещения камер
        /// </summary>
        public int Speed { get; set; }

        public string RegistratorIP { get; set; }
        public PtzCommand PtzControl { get; set; }
        #endregion

        /// <inheritdoc />
        public override MessageCore.CommandParamsDictionary<string, object> CommandParams
        {
            // Evaluated from this instance on each read, so it sees property values as they are at
            // that moment.
            get => CommandsHelper.GetDictionaryParam(this);
        }
    }

}
