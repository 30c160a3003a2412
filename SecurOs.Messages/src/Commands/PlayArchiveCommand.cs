/*
 * Wraps a driver-originated request to play archived video: the constructor stores the received
 * parameter dictionary, and each property reads its value back by key through
 * CommandsHelper.GetParamValue. Nothing is copied out up front, so values reflect the stored
 * dictionary at the time they are read.
 */
namespace SecurOs.Messages.Messages.Commands
{
    using System;

    /// <summary>
    /// Класс запускает воспроизведение архива
    /// </summary>
    public class PlayArchiveCommand : OutputCommandBase
    {
        /// <inheritdoc />
        public PlayArchiveCommand(MessageCore.CommandParamsDictionary<string, object> commandParams)
        {
            // PlayArchiveVideo and NoResponse are fixed whatever parameters are passed.
            Commands = CommandsType.PlayArchiveVideo;
            CommandType = MessageCommandType.NoResponse;
            // Each property getter indexes this dictionary directly, so a missing key such as
            // StartTime throws KeyNotFoundException when that property is read, not here; a null
            // dictionary likewise fails only on first property access.
            CommandParams = commandParams;
        }

        /// <inheritdoc />
        public sealed override MessageCore.CommandParamsDictionary<string, object> CommandParams { get; protected set; }

        #region Properties
        /// <summary>
        /// Стартовое время
        /// </summary>
        public DateTime? StartTime { get => CommandsHelper.GetParamValue<DateTime?>(CommandParams["StartTime"]); }

        /// <summary>
        /// IP регистратора
        /// </summary>
        public string RegistratorIP { get => CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]); }

        /// <summary>
        /// Индекс камеры
        /// </summary>
        public int? CameraIndex { get => CommandsHelper.GetParamValue<int?>(CommandParams["CameraIndex"]); }

        /// <summary>
        /// Индекс окна
        /// </summary>
        public int? WindowIndex { get => CommandsHelper.GetParamValue<int?>(CommandParams["WindowIndex"]); }
        /// <summary>
        /// Идинтификатор потока
        /// </summary>
        public string StreamID { get => CommandsHelper.GetParamValue<string>(CommandParams["StreamID"]); }
        #endregion
    }

}
