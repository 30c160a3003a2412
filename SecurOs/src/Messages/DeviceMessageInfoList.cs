/*
 * Maps device states and recognition events to DeviceMessageInfo objects, each holding a device
 * type code, a message code, a text and a kind. Server and camera states come from one static list
 * built once, so every call for the same state returns the same shared instance. Analytic and
 * token-recognition events instead get a new object per call with the caller's image attached.
 * Unmapped server or camera states yield null, while unmapped analytic, direction or status values
 * throw ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using SecurOs.Client;
using SecurOs.Common;
using SecurOsModels;

namespace SecurOs.Messages
{
    internal static class DeviceMessageInfoList
    {
        /// <summary>
        /// Order matters here: GetMsgFor(Device, object) reads entries by position, so server
        /// entries must stay at indices 0 to 6 and camera entries at 7 to 11. Inserting or
        /// reordering an entry shifts every later index and changes which message a state maps to
        /// without any error. The //N markers restart at 0 in each region and are not list indices,
        /// so camera Normal is index 7.
        /// </summary>
        private static readonly List<DeviceMessageInfo> MsgInfoList =
            new List<DeviceMessageInfo>
            {
                #region server
                //0
                new DeviceMessageInfo(DevTypeCode.Server, 1, "Отключен", DeviceMessageKind.State),
                //1
                new DeviceMessageInfo(DevTypeCode.Server, 2, "Подключение...", DeviceMessageKind.State),
                //2
                new DeviceMessageInfo(DevTypeCode.Server, 3, "Подключен", DeviceMessageKind.State),
                //3
                new DeviceMessageInfo(DevTypeCode.Server, 4, "Нарушение связи!", DeviceMessageKind.State),
                //4
                new DeviceMessageInfo(DevTypeCode.Server, 5, "Ошибка подключения!", DeviceMessageKind.State),
                //5
                new DeviceMessageInfo(DevTypeCode.Server, 6, "Отключение...", DeviceMessageKind.State),
                //6
                new DeviceMessageInfo(DevTypeCode.Server, 7, "Неверное имя пользователя или пароль!", DeviceMessageKind.State),
                #endregion

                #region camera
                //0
                new DeviceMessageInfo(DevTypeCode.Camera, CamMsgCode.Normal, "Нормальное состояние.", DeviceMessageKind.State),
                //1
                new DeviceMessageInfo(DevTypeCode.Camera, CamMsgCode.Motion, "Зафиксировано движение!", DeviceMessageKind.State),
                //2
                new DeviceMessageInfo(DevTypeCode.Camera, CamMsgCode.VideoLost, "Отсутствие видеосигнала!", DeviceMessageKind.State),
                //3
                new DeviceMessageInfo(DevTypeCode.Camera, CamMsgCode.VideoRestore, "Восстановление видеосигнала.", DeviceMessageKind.State),
                //4
                new DeviceMessageInfo(DevTypeCode.Camera, CamMsgCode.Unknown, "Недоступно.", DeviceMessageKind.State),
                #endregion
            };

        /// <summary>
        /// Picks an entry by device kind first and state second. The state is unboxed with a direct
        /// cast, so it must be a boxed RegistratorState for a server and a boxed CameraState for a
        /// camera. Any other boxed type throws InvalidCastException, and a null state throws
        /// NullReferenceException.
        /// </summary>
        internal static DeviceMessageInfo GetMsgFor(Device source, object state)
        {
            // The server check comes first, so a source that is both an IServer and a Camera is
            // treated as a server.
            if (source is IServer)
            {
                // For example, RegistratorState.Connected maps to index 2, which is the entry with
                // server code 3.
                switch ((RegistratorState) state)
                {
                    case RegistratorState.Disconnect:
                        // Index 0 is the first server entry, the one with message code 1.
                        return MsgInfoList[0];
                    case RegistratorState.Connecting:
                        return MsgInfoList[1];
                    case RegistratorState.Connected:
                        return MsgInfoList[2];
                    case RegistratorState.ConnectionFailed:
                        return MsgInfoList[3];
                    case RegistratorState.ConnectError:
                        return MsgInfoList[4];
                    case RegistratorState.Disconnecting:
                        return MsgInfoList[5];
                    case RegistratorState.AuthError:
                        return MsgInfoList[6];
                }

                // A server state outside the seven handled values returns null here rather than
                // falling through to the camera check.
                return null;
            }

            // Without braces the switch is the whole if-body, so an unlisted camera state ends at
            // the final null, as does a source of neither kind.
            if (source is Camera)
                switch ((CameraState) state)
                {
                    case CameraState.Normal:
                        // Index 7 is the first camera entry because the seven server entries come
                        // before it.
                        return MsgInfoList[7];
                    case CameraState.VideoMotionDetected:
                        return MsgInfoList[8];
                    case CameraState.NoVideo:
                        return MsgInfoList[9];
                    case CameraState.VideoRestore:
                        return MsgInfoList[10];
                    case CameraState.Unavailable:
                        return MsgInfoList[11];
                }

            return null;
        }

        /// <summary>
        /// Each call builds a fresh object with DeviceMessageKind.Analytic and the camera type
        /// code, so setting Image never affects another caller. When image is omitted, Image is set
        /// to null.
        /// </summary>
        internal static DeviceMessageInfo GetMsgFor(AnalyticEventType eventType, byte[] image = null)
        {
            // Message codes do not follow enum order: CrossLine gets 26 and Intrusion 29. A new
            // event type therefore needs its code written out explicitly, since it cannot be
            // derived from the enum.
            switch (eventType)
            {
                case AnalyticEventType.CrossLine:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 26, "Зафиксировано пересечение линии",
                        DeviceMessageKind.Analytic) {Image = image};
                case AnalyticEventType.WrongDirection:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 53, "Зафиксировано движение в запрещенном направлении",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.Dwelling:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 47, "Зафиксировано пребывание в зоне",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.Crowd:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 32, "Сработал детектор толпы",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.Running:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 48, "Сработал детектор бега",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.LeftObject:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 31, "Сработал детектор оставленных предметов",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.RemovedObject:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 49, "Сработал детектор унесенных предметов",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.Intrusion:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 29, "Зафиксировано появление в зоне",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.Smoke:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 50, "Сработал детектор дыма",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.Loitering:
                    return new DeviceMessageInfo(DevTypeCode.Camera, 51, "Сработал детектор праздношатания",
                        DeviceMessageKind.Analytic) { Image = image };
                case AnalyticEventType.CounterObject:
                    // The text carries a %nb token, which this method leaves as is, as do the
                    // texts in the overload below.
                    return new DeviceMessageInfo(DevTypeCode.Camera, 52, "Сработал счетик объектов. %nb",
                        DeviceMessageKind.Analytic) { Image = image };
                // An enum value with no case, including a newly added AnalyticEventType member,
                // throws here instead of returning null, unlike the state overload.
                default:
                    throw new ArgumentOutOfRangeException(nameof(eventType), eventType, null);
            }
        }

        /// <summary>
        /// The outer switch on status selects a block of four message codes, and the inner switch
        /// on direction picks one code within that block. Every returned object has
        /// DeviceMessageKind.Number, the camera type code and the given image.
        /// </summary>
        internal static DeviceMessageInfo GetMsgFor(TokenRecognizeMoveDirection moveDirection,
            TokenRecognizeStatus status,
            byte[] image)
        {
            // Status Unknown uses codes 10 to 13. The other four statuses use consecutive blocks
            // from 55 to 70, in the order AccessAllowed, AccessWithInspection, Vip, Blacklist.
            // Within each block the order is UnknownDirect, Entrance, Departure,
            // ForbiddenDirection. Example: AccessWithInspection with Departure gives 61, because
            // that block starts at 59 and Departure is the third slot.
            switch (status)
            {
                case TokenRecognizeStatus.Unknown:
                    // Every case of each inner switch ends in return or throw, which lets the
                    // outer case end without a break.
                    switch (moveDirection)
                    {
                        case TokenRecognizeMoveDirection.UnknownDirect:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 10, "Проезд ТС '%nb'. Направление не определено",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Entrance:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 11, "Въезд ТС '%nb'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Departure:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 12, "Выезд ТС '%nb'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.ForbiddenDirection:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 13, "Движение в запрещенном направлении ТС '%nb'",
                                DeviceMessageKind.Number) { Image = image };
                        default:
                            throw new ArgumentOutOfRangeException(nameof(moveDirection), moveDirection, null);
                    }

                case TokenRecognizeStatus.AccessAllowed:
                    switch (moveDirection)
                    {
                        case TokenRecognizeMoveDirection.UnknownDirect:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 55,
                                "Проезд ТС '%nb' со статусом 'Допуск разрешен'. Направление не определено",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Entrance:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 56, "Въезд ТС '%nb' со статусом 'Допуск разрешен'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Departure:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 57, "Выезд ТС '%nb' со статусом 'Допуск разрешен'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.ForbiddenDirection:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 58,
                                "Движение в запрещенном направлении ТС '%nb'. Статус 'Допуск разрешен'",
                                DeviceMessageKind.Number) { Image = image };
                        default:
                            throw new ArgumentOutOfRangeException(nameof(moveDirection), moveDirection, null);
                    }

                case TokenRecognizeStatus.AccessWithInspection:
                    switch (moveDirection)
                    {
                        case TokenRecognizeMoveDirection.UnknownDirect:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 59,
                                "Проезд ТС '%nb' со статусом 'Допуск с досмотром'. Направление не определено",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Entrance:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 60, "Въезд ТС '%nb' со статусом 'Допуск с досмотром'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Departure:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 61, "Выезд ТС '%nb' со статусом 'Допуск с досмотром'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.ForbiddenDirection:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 62,
                                "Движение в запрещенном направлении ТС '%nb'. Статус 'Допуск с досмотром'",
                                DeviceMessageKind.Number) { Image = image };
                        default:
                            throw new ArgumentOutOfRangeException(nameof(moveDirection), moveDirection, null);
                    }

                case TokenRecognizeStatus.Vip:
                    switch (moveDirection)
                    {
                        case TokenRecognizeMoveDirection.UnknownDirect:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 63,
                                "Проезд ТС '%nb' со статусом 'VIP персона'. Направление не определено",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Entrance:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 64, "Въезд ТС '%nb' со статусом 'VIP персона'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Departure:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 65, "Выезд ТС '%nb' со статусом 'VIP персона'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.ForbiddenDirection:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 66,
                                "Движение в запрещенном направлении ТС '%nb'. Статус 'VIP персона'",
                                DeviceMessageKind.Number) { Image = image };
                        default:
                            throw new ArgumentOutOfRangeException(nameof(moveDirection), moveDirection, null);
                    }
                case TokenRecognizeStatus.Blacklist:
                    switch (moveDirection)
                    {
                        case TokenRecognizeMoveDirection.UnknownDirect:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 67,
                                "Проезд ТС '%nb' со статусом 'Черный список'. Направление не определено",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Entrance:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 68, "Въезд ТС '%nb' со статусом 'Черный список'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.Departure:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 69, "Выезд ТС '%nb' со статусом 'Черный список'",
                                DeviceMessageKind.Number) { Image = image };
                        case TokenRecognizeMoveDirection.ForbiddenDirection:
                            return new DeviceMessageInfo(DevTypeCode.Camera, 70,
                                "Движение в запрещенном направлении ТС '%nb'. Статус 'Черный список'",
                                DeviceMessageKind.Number) { Image = image };
                        default:
                            throw new ArgumentOutOfRangeException(nameof(moveDirection), moveDirection, null);
                    }

                // An unknown status throws for status whatever the direction is, while an unknown
                // direction under a valid status throws for moveDirection, so the parameter name
                // in the exception shows which input was bad.
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status,
                        null);
            }
        }
    }
}
