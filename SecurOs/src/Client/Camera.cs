/*
 * Wraps one video-server camera: settings come from its CameraModel, RTSP addresses and server
 * requests go through the parent Registrator, and viewer windows open through Messenger.Sender.
 * Record, PTZ and archive-frame calls block on the server's task results. Server events become
 * device messages, filtered and shaped by the model's flags. The state field is shared under its
 * lock, and the fragment timer lives from RecordFragment until Done.
 */
using System;
using System.Globalization;
using SecurOs.Common;
using SecurOs.Messages;
using SecurOs.Messages.Messages.Commands;
using SecurOs.Models;
using SecurOsModels;

namespace SecurOs.Client
{
    /// <summary>
    /// Камера видеосервера. Настройки берутся из её CameraModel, запросы к серверу идут через
    /// родительский Registrator, окна открываются в видеоклиенте через Messenger.Sender.
    /// </summary>
    public class Camera : Device
    {
        /// <summary>
        /// Source of every per-camera flag and time read below; the constructor stores it once.
        /// </summary>
        private readonly CameraModel _model;
        /// <summary>
        /// Guards _state together with the device state set beside it in SetState.
        /// </summary>
        private readonly object _stateLock = new object();
        /// <summary>
        /// Starts as Unknown, so the first real state always differs and gets through the State
        /// setter's equality check.
        /// </summary>
        private CameraState _state = CameraState.Unknown;
        /// <summary>
        /// Holds at most one pending fragment stop; RecordFragment replaces it and Done disposes
        /// it.
        /// </summary>
        private IntervalTimer _fragmentTimer;

        /// <summary>
        /// Input is copied from the model here, so later changes to model.Input do not move this
        /// camera to another server input.
        /// </summary>
        public Camera(CameraModel model, Device parent, IntDrvClass root) : base(model, parent, root, false)
        {
            _model = model;
            Input = model.Input;
        }

        public int Input { get; }

        /// <summary>
        /// The cast throws InvalidCastException when the parent is not a Registrator; every URL and
        /// server call below goes through it.
        /// </summary>
        private Registrator Server => (Registrator)Parent;

        /// <summary>
        /// Идентификатор телеметрии камеры на сервере; у камеры без PTZ его нет
        /// </summary>
        public string PtzControlId { get; set; }

        /// <summary>
        /// True only when the server gave a non-empty telemetry id; both null and an empty string
        /// mean no PTZ.
        /// </summary>
        public bool IsPtz => !string.IsNullOrEmpty(PtzControlId);

        public bool TokenRecognitionEnabled => _model.TokenRecognitionEnabled;

        public bool SaveEventImage => _model.SaveEventImage;

        /// <summary>
        /// Состояние камеры по опросу сервера: сообщение уходит только при смене состояния
        /// </summary>
        public CameraState State
        {
            // Reads without the lock.
            get => _state;
            set
            {
                lock (_stateLock)
                {
                    // The equality check and the later write are two separate lock sections; a
                    // repeated value returns here without any message.
                    if (_state == value) return;
                }
                // A polled change has no server time, so the local clock stamps the message.
                SetState(value, DateTime.Now);
            }
        }

        /// <summary>
        /// Событие состояния камеры от сервера: сообщение уходит на каждое событие
        /// </summary>
        public void SetState(CameraState state, DateTime time)
        {
            lock (_stateLock)
            {
                // The field and the device state change inside one lock, so readers holding the
                // lock see them match.
                _state = state;
                SetDeviceState(state);
            }
            // The message goes out after the lock is released, and it is sent for every call,
            // equal state or not.
            SendBastionStateMsg(state, time);
        }

        public StreamInfo GetLiveStream()
        {
            return new StreamInfo(Input.ToString(), $"rtsp://{Server.HostName}:{Server.RtspPort}/live/{Input}", StreamType.Live);
        }

        public StreamInfo GetArchiveStream(DateTime startTime)
        {
            // The start is formatted with the invariant culture and no time zone suffix; the
            // archive stream id stays empty.
            return new StreamInfo(string.Empty,
                $"rtsp://{Server.HostName}:{Server.RtspPort}/archive/{Input}?start={startTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}",
                StreamType.Archive);
        }

        /// <summary>
        /// Открывает окно живого видео; окно по реакции помечается временем события
        /// </summary>
        public void OpenLive(bool isReaction, bool useMainStream)
        {
            var stream = GetLiveStream();
            // With no Messenger nothing is sent. The command is not awaited, so a failed send is
            // not seen here.
            Messenger?.Sender.SendCommandAsync(new ViewWindowVideoCommand
            {
                CameraIndex = Input,
                CameraName = Name,
                RegistratorIP = Server.HostName,
                Login = Server.Login,
                Password = Server.Password,
                UseMainStream = useMainStream,
                StreamID = stream.StreamID,
                LiveUrl = stream.Url,
                StreamVideoType = stream.Type,
                Codec = CodecType.H264,
                TimeStamp = isReaction ? DateTime.Now : (DateTime?)null
            });
        }

        public void OpenArchive(DateTime startTime)
        {
            // A null window makes ApplyPosition false and leaves every position field null.
            SendArchiveCommand(startTime, null);
        }

        /// <summary>
        /// Открывает запомненное окно архива на его месте и с его времени
        /// </summary>
        public void OpenArchive(StoredWindow window)
        {
            // The stored window's Time becomes the archive start, and its Top, Left, Width and
            // Height are applied.
            SendArchiveCommand(window.Time, window);
        }

        private void SendArchiveCommand(DateTime startTime, StoredWindow window)
        {
            var stream = GetArchiveStream(startTime);
            Messenger?.Sender.SendCommandAsync(new ViewWindowArhiveVideoCommand
            {
                CameraIndex = Input,
                CameraName = Name,
                RegistratorIP = Server.HostName,
                Login = Server.Login,
                Password = Server.Password,
                StartDate = startTime,
                ArchiveUrl = stream.Url,
                StreamID = stream.StreamID,
                StreamVideoType = stream.Type,
                Codec = CodecType.H264,
                ApplyPosition = window != null,
                Top = window?.Top,
                Left = window?.Left,
                Width = window?.Width,
                Height = window?.Height
            });
        }

        /// <summary>
        /// Result blocks the caller until the server answers; a faulted task throws here as
        /// AggregateException.
        /// </summary>
        public bool StartRecord() => Server.StartRecord(Input).Result;

        public bool StopRecord() => Server.StopRecord(Input).Result;

        /// <summary>
        /// Записывает фрагмент: предзапись PreArchiveRecordTime секунд, остановка записи через
        /// ArchiveRecordTime секунд
        /// </summary>
        public void RecordFragment()
        {
            // Waits for the pre-record request before the timer starts, so the stop countdown
            // begins only after pre-recording is set.
            Server.StartPreRecord(Input, _model.PreArchiveRecordTime).Wait();
            // A second call disposes the first call's timer before creating its own.
            _fragmentTimer?.Dispose();
            _fragmentTimer = new IntervalTimer(() => StopRecord());
            // Seconds to milliseconds: ArchiveRecordTime 10 starts the timer with 10000.
            _fragmentTimer.Start(_model.ArchiveRecordTime * 1000);
        }

        public bool PresetCall(int preset, int speed) => Server.ExecutePtzPreset(preset, Input, speed).Result;

        public bool ExecutePtzCommand(PtzCommand cmd, int speed) => Server.ExecutePtzCommand(cmd, Input, speed).Result;

        /// <summary>
        /// Кадр архива на время из события сервера; null, если его не удалось получить
        /// </summary>
        public byte[] GetArchiveImage(string timeText)
        {
            try
            {
                // RoundtripKind keeps the kind the text states: a trailing Z gives a UTC time, and
                // text with no zone gives an unspecified one.
                return GetArchiveImage(DateTime.Parse(timeText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace).SendDebugMessage();
                // Parse errors are logged and yield null, just like failed server calls.
                return null;
            }
        }

        private byte[] GetArchiveImage(DateTime time)
        {
            try
            {
                // Blocks on the server's task; any exception, including one wrapped in
                // AggregateException, is logged and yields null.
                return Server.GetArchiveImage(Input, time).Result;
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace).SendDebugMessage();
                return null;
            }
        }

        public void SendBastionAnalyticMsg(AnalyticEventType type, DateTime time, string text)
        {
            // With analytics off, no archive frame is requested and no message is sent.
            if (!_model.AnalyticEnabled) return;

            // The frame is requested at the event time only when event images are saved;
            // CompressImage passes null through.
            var image = SaveEventImage ? GetArchiveImage(time) : null;
            var msgInfo = DeviceMessageInfoList.GetMsgFor(type, CompressImage(image));
            msgInfo.Time = time;
            // Null text becomes an empty string in the message data.
            msgInfo.Data = text ?? string.Empty;
            Messenger?.SendMessage(this, msgInfo);
        }

        public void SendBastionNumberMsg(DateTime time, string number, int directionId, TokenRecognizeStatus status, byte[] jpeg)
        {
            if (!TokenRecognitionEnabled) return;

            // The direction is resolved first; the image is dropped entirely when SaveEventImage
            // is off.
            var msgInfo = DeviceMessageInfoList.GetMsgFor(GetMoveDirection(directionId), status, SaveEventImage ? CompressImage(jpeg) : null);
            msgInfo.Time = time;
            msgInfo.Data = number;
            Messenger?.SendMessage(this, msgInfo);
        }

        /// <summary>
        /// Направление проезда по direction_id сервера: 1 - приближение, 2 - удаление
        /// </summary>
        private TokenRecognizeMoveDirection GetMoveDirection(int directionId)
        {
            TokenRecognizeMoveDirection direction;
            // With ApporoachIsEntrance true, id 1 gives Entrance and id 2 gives Departure; with it
            // false, the two swap.
            switch (directionId)
            {
                case 1:
                    direction = _model.ApporoachIsEntrance ? TokenRecognizeMoveDirection.Entrance : TokenRecognizeMoveDirection.Departure;
                    break;
                case 2:
                    direction = _model.ApporoachIsEntrance ? TokenRecognizeMoveDirection.Departure : TokenRecognizeMoveDirection.Entrance;
                    break;
                default:
                    // Any other id, such as 0, returns at once and skips the forbidden check
                    // below.
                    return TokenRecognizeMoveDirection.UnknownDirect;
            }

            // A direction configured as forbidden replaces the plain one: id 2 with
            // ApporoachIsEntrance and DepartureIsForbiddenDirection both true gives
            // ForbiddenDirection.
            if (direction == TokenRecognizeMoveDirection.Entrance && _model.EntranceIsForbiddenDirection ||
                direction == TokenRecognizeMoveDirection.Departure && _model.DepartureIsForbiddenDirection)
                return TokenRecognizeMoveDirection.ForbiddenDirection;
            return direction;
        }

        private byte[] CompressImage(byte[] jpeg)
        {
            // Null input or compression turned off returns the same array unchanged.
            if (jpeg == null || !_model.CompressEventImage) return jpeg;
            try
            {
                return Utils.ResizeJpeg(jpeg, _model.CompressImageQuality);
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace).SendDebugMessage();
                // If resizing fails, the original JPEG is sent rather than no image.
                return jpeg;
            }
        }

        public override void Done()
        {
            // The timer is released before base.Done so no fragment stop is still pending on this
            // camera once it is done.
            _fragmentTimer?.Dispose();
            _fragmentTimer = null;
            base.Done();
        }
    }
}
