/*
 * Manages the connection to one video server and the cameras configured under it. Initialize
 * creates a REST proxy from the stored credentials and maps each nested Camera by its Input
 * number. StartCommunication then starts a loop that polls the server every ten seconds. When a
 * poll succeeds, the loop loads the server's camera list and sets each camera's state. It then
 * either opens a websocket event stream or forwards the credentials in a ConnectCommand and
 * restores stored windows. Socket events are routed to cameras by id. _connectCts is shared by the
 * loop and every public REST wrapper, whose calls read its token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SecurOs.Client;
using SecurOs.Common;
using SecurOs.Contracts;
using SecurOs.Messages.Common;
using SecurOs.Messages;
using SecurOs.Messages.Messages.Commands;
using SecurOs.Models;
using SecurOsModels;
using ESProm.Bastion.IKDv2;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Xml;

namespace SecurOs.Client
{
    public class Registrator : Device, IServer
    {
        public string HostName { get; set; }

        /// <summary>
        /// Throws until Initialize has created the proxy on an active device. It throws again after
        /// Done sets the proxy to null.
        /// </summary>
        public RestApiProxy RestApi
        {
            get
            {
                if (_restApi == null)
                {
                    throw new InvalidOperationException(@"Невозможно обратиться к экземпляру объекта REST API. Класс не проинициализирован");
                }

                return _restApi;
            }
        }

        /// <summary>
        /// Only copies connection settings and creates the two maps. Both maps are readonly, so
        /// later code only clears and refills them.
        /// </summary>
        public Registrator(RegistratorModel model, Device parent, IntDrvClass root, bool createNestedDevice)
            : base(model, parent, root, createNestedDevice)
        {
            this.HostName = model.Host;
            this.Login = model.Login;
            this.Password = model.Password;
            this.Port = model.Port;
            this.HttpPort = model.HttpPort;
            this.RtspPort = model.RtspPort;
            this.SocketPort = model.SocketPort;
            this._availableCamsInfo = new Dictionary<Int32, CamInfo>();
            this._usedCams = new Dictionary<Int32, Camera>();
        }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public Int32 Port { get; private set; }
        public Int32 RtspPort { get; private set; }
        public int HttpPort { get; }
        public int SocketPort { get; }
        /// <summary>
        /// The cast throws InvalidCastException if Parent is not a DriverDevice.
        /// </summary>
        public DriverDevice DriverDev { get { return (DriverDevice)this.Parent; } }

        /// <summary>
        /// Runs base initialization first. An inactive device returns before the proxy and thread
        /// exist, so RestApi keeps throwing for it. The outer catch logs any failure instead of
        /// rethrowing.
        /// </summary>
        public override void Initialize()
        {
            try
            {


                base.Initialize();

                if (!this.IsActive)
                {
                    return;
                }

                this._restApi = new RestApiProxy(this.Login, this.Password);
                
                // Cleared so that a repeated Initialize rebuilds the map from the current nested
                // devices only.
                _usedCams.Clear();

                foreach (var camera in NestedDeviceList.Cast<Camera>())
                {
                    try
                    {
                        // A duplicate Input makes Add throw, and that exception is swallowed, so
                        // the first camera with a given input is kept.
                        _usedCams.Add(camera.Input, camera);
                    }
                    catch (Exception e)
                    {
                    }
                }
                // Does nothing if the connection loop is already running.
                StartCommunication();
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace + e.InnerException).SendDebugMessage();
            }
        }

        public override void DoDone()
        {
            // The loop is stopped before the disconnect, so it cannot reconnect afterwards.
            base.DoDone();

            this.StopCommunication();

            if (this.IsActive)
            {
                // The command is not awaited. Disconnect(true) then stops the event stream and
                // sets the state to Undefined.
                this.Messenger.Sender.SendCommandAsync(new DisconnectCommand() { RegistratorIP = HostName });
                this.Disconnect(true);
            }
        }

        /// <summary>
        /// Clears both maps and disposes the proxy. Setting the proxy to null makes later RestApi
        /// reads throw.
        /// </summary>
        public override void Done()
        {
            this._usedCams?.Clear();
            this._availableCamsInfo?.Clear();
            base.Done();
            _restApi?.Dispose();
            _restApi = null;
        }

        public RegistratorState State
        {
            get { return this._state; }
            set
            {
                // Rejects values that are not named members of the enum, for example an int 99
                // cast to RegistratorState.
                if (!Enum.IsDefined(typeof(RegistratorState), value))
                {
                    throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(RegistratorState));
                }

                this.SetState(value);
            }
        }

        /// <summary>
        /// SetDeviceState runs on every call, even when the state is unchanged. Camera updates and
        /// the upward state report happen only on an actual change, and only for an active device.
        /// </summary>
        private void SetState(RegistratorState state)
        {
            this.SetDeviceState(state);

            if (this._state == state)
            {
                return;
            }

            this._state = state;

            if (!this.IsActive)
            {
                return;
            }

            if (state != RegistratorState.RegistratedWork)
            {
                try
                {
                    // Any state other than RegistratedWork marks every nested camera offline. If
                    // the loop throws partway, the exception is swallowed.
                    this.NestedDeviceList?.ForEach(x => (x as Camera).State = CameraState.CameraOffline);
                }
                catch (Exception e)
                {
                }
            }

            this.SendBastionStateMsg(this._state, DateTime.Now);
        }

        public CamInfo GetAvailableCam(Int32 input)
        {
            CamInfo res = null;

            // Returns null when the server did not report this input.
            this._availableCamsInfo?.TryGetValue(input, out res);

            return res;
        }
        
        public Camera GetUsedCam(Int32 input)
        {
            Camera res = null;

            this._usedCams?.TryGetValue(input, out res);

            return res;
        }

        /// <summary>
        /// Opens the websocket event stream for the given camera inputs. An empty or null array
        /// returns before anything is created, so _eventsCts stays null.
        /// </summary>
        private async Task SubscribeEvents(Int32[] channels)
        {
            if (channels == null || channels.Length == 0)
            {
                return;
            }

            // A non-null _eventsCts means a stream is already active. StopEvents must clear it
            // before a new subscription can start.
            if (this._eventsCts != null)
            {
                throw new InvalidOperationException(@"Поток получения событий уже запущен");
            }


            var tokenInfo = await this.RestApi.GetSocketEventToken(HostName, Port, this._connectCts.Token);

            // Linking to _connectCts means StopCommunication also cancels the stream.
            this._eventsCts = CancellationTokenSource.CreateLinkedTokenSource(this._connectCts.Token);
            var clToken = this._eventsCts.Token;

            var client = new System.Net.WebSockets.ClientWebSocket();
            try
            {
                await client.ConnectAsync(new Uri($@"ws://{HostName}:{SocketPort}"), clToken);

                // The server expects an auth message carrying the REST-issued token before the
                // subscribe message.
                var authReq = new SocketAuthRequest()
                {
                    token = tokenInfo?.data?.token,
                    type =  "auth"
                };

                await client.SendAsync(authReq.ToArraySegment(), System.Net.WebSockets.WebSocketMessageType.Text, true, clToken);

                // For example, channels {1, 4} give four rules: CAM "1", CAM "4", and the two
                // plate-recognition rules, which carry no id.
                var rules = new List<Rule>();

                foreach (var id in channels)
                {
                    rules.Add(new Rule() { action = "EVENT", type = "CAM", id = id.ToString(), events = DriverConst.CamEventsFilter.ToList() });
                }
                rules.Add(new Rule() { action = "EVENT", type = "LPR_CAM", events = DriverConst.LprCamEventsFilter.ToList()});
                rules.Add(new Rule() { action = "EVENT", type = "LPR_CAM_LITE", events = DriverConst.LprCamEventsFilter.ToList()});


                // clear is false and delete_rules is empty, so these rules are only added to the
                // server's subscription.
                var subscribeReq = new SocketSubscribeRequest()
                {
                    type = "subscribe",
                    data = new SubscribeBody()
                    {
                        clear = false,
                        add_rules = rules,
                        delete_rules = new List<Rule>(),
                    }
                };
                await client.SendAsync(subscribeReq.ToArraySegment(), System.Net.WebSockets.WebSocketMessageType.Text, true, clToken);

                // Listen runs in the background and takes ownership of the socket, so this method
                // returns once the subscription is sent.
                this.Listen(client, clToken);
            }
            catch (Exception e)
            {
                // Disposes the socket only for failures before Listen takes it over, then rethrows
                // to the caller.
                client?.Dispose();
                throw;
            }
        }

        private void StopEvents()
        {
            if (this._eventsCts != null)
            {
                // Exchange hands the source to exactly one caller, so concurrent calls cannot
                // cancel or dispose it twice.
                var cts = Interlocked.Exchange(ref this._eventsCts, null);
                cts?.Cancel();
                cts?.Dispose();
            }
        }

        /// <summary>
        /// Receives messages on a thread-pool task until the token is cancelled or an error occurs.
        /// One 8192-byte buffer is reused, and the frames of each message are appended to a
        /// MemoryStream until EndOfMessage. The stream is rewound before deserialization.
        /// </summary>
        private void Listen(System.Net.WebSockets.ClientWebSocket socket, CancellationToken token)
        {
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        token.ThrowIfCancellationRequested();

                        ArraySegment<byte> buffer = new ArraySegment<byte>(new byte[8192]);

                        System.Net.WebSockets.WebSocketReceiveResult res = null;
                        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                        {
                            // Read the response 
                            do
                            {
                                token.ThrowIfCancellationRequested();

                                res = await socket.ReceiveAsync(buffer, token);
                                ms.Write(buffer.Array, buffer.Offset, res.Count);
                            }
                            while (!res.EndOfMessage);

                            ms.Seek(0, System.IO.SeekOrigin.Begin);

                            // skip anything that is not text content.
                            if (res.MessageType != System.Net.WebSockets.WebSocketMessageType.Text)
                            {
                                // Non-text messages are dropped after being read, so the loop
                                // keeps receiving.
                                continue;
                            }

                            var json = Utils.DeserializeFromStream<SecurOsEvent>(ms, out var jsonString);

                            // ProcessMessage catches its own exceptions, so a malformed event does
                            // not end this loop.
                            this.ProcessMessage(json);
                        }
                    }
                }
                catch (OperationCanceledException e)
                {
                }
                catch (Exception e)
                {
                    // закрываем соединение при ошибке
                    if (this.State == RegistratorState.RegistratedWork)
                    {
                        // Dropping out of RegistratedWork makes the connection loop reconnect and
                        // resubscribe on its next pass. Disconnect(false) only stops the event
                        // stream and leaves the state as set here.
                        this.State = RegistratorState.RegistratedNoWork;
                    }
                    this.Disconnect(false);

                    (e.Message + e.StackTrace).SendDebugMessage();
                }
                finally
                {
                    // The socket is disposed on every exit path, including cancellation.
                    socket?.Dispose();
                }
            }, token);
        }

        /// <summary>
        /// Events without a data body are ignored, and type "error" is only logged. ATTACH sets
        /// cameras online, DETACH sets reconfiguration, and MD_START sets motion. VCA_EVENT and
        /// CAR_LP_RECOGNIZED go to their own handlers, and any other action is ignored. Exceptions
        /// from the handlers, such as a non-numeric id in int.Parse, are logged together with the
        /// event JSON.
        /// </summary>
        private void ProcessMessage(SecurOsEvent evnt)
        {
            if (evnt?.data == null)
            {
                return;
            }

            try
            {
                if (evnt.type == "error")
                {
                    ($@"Ошибка: " + evnt.ToJsonString()).SendDebugMessage();
                    return;
                }

                switch (evnt.data?.action)
                {
                    case "ATTACH":
                        this.ProcessStateMsg(evnt.data, CameraState.CameraOnline);
                        break;
                    case "DETACH":
                        this.ProcessStateMsg(evnt.data, CameraState.CameraReconfiguration);
                        break;
                   case "MD_START":
                        this.ProcessStateMsg(evnt.data, CameraState.CameraMotion);
                        break;
                    case "VCA_EVENT":
                        this.ProcessAnalyticMsg(evnt.data);
                        break;
                    case "CAR_LP_RECOGNIZED":
                        this.ProcessCarRecognitionMsg(evnt.data);
                        break;
                }
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace + e.InnerException + (evnt != null ? evnt.ToJsonString() : null)).SendDebugMessage();
            }
        }

        private void ProcessAnalyticMsg(SecurOs.Contracts.SocketEventData data)
        {
            // The event id is the camera Input number.
            var input = int.Parse(data.id);
            var camera = this.GetUsedCam(input);

 
            // The type parameter is parsed before the camera check, so it is read even for cameras
            // that are not configured.
            var eventType = data.parameters["type"].ParseEventType();


            if (camera == null)
            {
                return;
            }

            // Only counter events carry the commentText parameter along.
            camera.SendBastionAnalyticMsg(eventType, data.time,
                eventType == AnalyticEventType.CounterObject ? data.parameters["commentText"] : null);
        }

        /// <summary>
        /// Builds an info_request document with a fixed source attribute and one params child. For
        /// example, carNumber "A123BC" produces params carNum="A123BC".
        /// </summary>
        public static System.Xml.Linq.XDocument GetXmlRequestCarStatusByNumber(string carNumber)
        {
            return new System.Xml.Linq.XDocument(
                new System.Xml.Linq.XElement("info_request",
                    new System.Xml.Linq.XAttribute("source", "СarStatisByNum"),
                    new System.Xml.Linq.XElement("params",
                        new System.Xml.Linq.XAttribute("carNum", carNumber))));
        }

        private void ProcessCarRecognitionMsg(SecurOs.Contracts.SocketEventData data)
        {
            var input = int.Parse(data.id);
            var camera = this.GetUsedCam(input);

            // Plates are handled only for configured cameras that have token recognition turned
            // on.
            if (camera == null || !camera.TokenRecognitionEnabled)
            {
                return;
            }

            // The `as` cast gives null when the core is not an IBCore2, and the resulting
            // exception is logged by ProcessMessage.
            var xml = (this.Parent.Root.Core as IBCore2).PersonInfoManager.GetPersonInfoEx(GetXmlRequestCarStatusByNumber(data.parameters["number"]));
            var status = TokenRecognizeStatus.Unknown;

            // The status stays Unknown unless request_result has status "1" and a carStatus id. In
            // that case the numeric id is cast straight to TokenRecognizeStatus.
            if (xml?.Element("request_result")?.Attribute("status")?.Value == "1")
            {
                var statusStr = xml.Element("request_result")
                    .Element("carStatus")?.Attribute("id")?.Value;

                if (statusStr != null)
                {
                    status = (TokenRecognizeStatus) int.Parse(statusStr);
                }
            }

            // An empty direction_id becomes 0, while "2" becomes 2.
            var param = data.parameters["direction_id"] != String.Empty
                ? int.Parse(data.parameters["direction_id"])
                : 0;


            byte[] jpegBytes = null;

            if (camera.SaveEventImage)
            {
                // The archive frame is fetched only when the camera saves event images, using the
                // event's best_view_date_time parameter.
                jpegBytes = camera.GetArchiveImage(data.parameters["best_view_date_time"]);
            }
            
            camera?.SendBastionNumberMsg(data.time, data.parameters["number"], param, status, jpegBytes);
        }

        private void ProcessStateMsg(SecurOs.Contracts.SocketEventData data, CameraState state)
        {
            // Only CAM and CAM_ZONE events change camera state. Inputs with no configured camera
            // are skipped by the null-conditional call.
            if (data.type !=  "CAM" && "CAM_ZONE" != data.type)
            {
                return;
            }

            var input = int.Parse(data.id);
            var camera = this.GetUsedCam(input);

            camera?.SetState(state, data.time);
        }

        /// <summary>
        /// Makes up to four attempts, one second apart: with count starting at 3, the
        /// post-decrement test passes three times. A success status, or cancellation, returns
        /// without changing state. Other exceptions, including a null response, count as failed
        /// attempts. A request timeout ends the attempts early.
        /// </summary>
        private async Task CheckConnection(CancellationToken token)
        {
            int count = 3;

            do
            {
                try
                {
                    var res = await this.RestApi.GetUsersList(this.HostName,
                            this.Port, token);

                    if (string.Compare(res.status, @"success", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                        token.IsCancellationRequested)
                    {
                        return;
                    }
                }
                catch (OperationCanceledException e)
                {
                    // A shutdown leaves without marking the server down; a timed-out request
                    // counts as a lost link.
                    if (token.IsCancellationRequested)
                        return;
                    break;
                }
                catch (Exception e)
                {
                }

                await Task.Delay(1000, token);
            } while (count-- > 0);

            // After the attempts run out, the event stream stops and RegistratedNoWork marks the
            // cameras offline.
            this.Disconnect(false);
            this.State = RegistratorState.RegistratedNoWork;
        }

        /// <summary>
        /// Returns true only for a case-insensitive "success" status. Exceptions go to the
        /// connection loop's catch.
        /// </summary>
        private async Task<bool> Connect(CancellationToken token)
        {
            var res = await this.RestApi.GetUsersList(this.HostName, 
                        this.Port, token);

            return string.Compare(res.status, @"success", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Always stops the event stream. Only fireEvent true also resets the state to Undefined.
        /// With false, the caller sets the state itself.
        /// </summary>
        public void Disconnect(bool fireEvent)
        {
            StopEvents();


            if (fireEvent)
            {
                this.State = RegistratorState.Undefined;
            }
        }

        /// <summary>
        /// Runs the connection loop. The method is async void, so the dedicated thread finishes at
        /// the first await that does not complete synchronously. The loop then continues on
        /// thread-pool threads until the token is cancelled.
        /// </summary>
        private async void ConnectionThreadRoutine(Object state)
        {
            CancellationToken token = (CancellationToken)state;

            try
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        // Every state except RegistratedWork triggers a reconnect attempt on each
                        // ten-second pass.
                        if (this.State != RegistratorState.RegistratedWork)
                        {
                            if (await this.Connect(token))
                            {
                                await this.InitAllCams(token);

                                Int32[] channels;

                                // Uses the same lock as LoadServerInfo. For example, server inputs
                                // {1, 2, 3} and configured inputs {2, 3, 7} give channels {2, 3}.
                                lock (this._availableCamsInfo)
                                {
                                    channels = this._availableCamsInfo.Keys
                                        .Where(x => this.GetUsedCam(x) != null).ToArray();
                                }

                                // Only the driver host subscribes to socket events. Other
                                // instances ask the host to connect instead and restore their
                                // stored windows.
                                if (this.Messenger.IsDriverHost)
                                {
                                    await this.SubscribeEvents(channels);
                                }
                                else if (this.Messenger.Sender.Connected)
                                {
                                    this.Messenger.Sender.SendCommandAsync(new ConnectCommand()
                                    {
                                        RegistratorIP = HostName, Login = Login, Password = Password
                                    });

                                    this.RestoreLastWindows(token);
                                    this.UpdateAllWindowsSignalStates();
                                }

                                // Set last, so a failure while subscribing leaves the state
                                // unchanged and the catch below handles it.
                                this.State = RegistratorState.RegistratedWork;
                            }
                            else if (this.State != RegistratorState.NotRegistrated)
                            {
                                this.State = RegistratorState.NotRegistrated;
                                this.Disconnect(false);

                                this.SetAllWindowsSignalStates(true);
                            }
                        }
                        else if (this.State == RegistratorState.RegistratedWork)
                        {
                            await this.CheckConnection(token);
                        }

                        await Task.Delay(10000, token);
                    }
                    catch (OperationCanceledException e)
                    {
                        return;
                    }
                    catch (Exception e)
                    {
                        this.State = RegistratorState.NotRegistrated;
                        this.Disconnect(false);

                        // After an unexpected error the wait is 15 seconds, not ten. Cancellation
                        // during this wait exits through the outer catch.
                        await Task.Delay(15000, token);
                    }
                }
            }
            catch (OperationCanceledException e)
            {
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace + e.InnerException).SendDebugMessage();
            }
        }

        /// <summary>
        /// Runs the action, ignores cancellation, logs any other exception and never rethrows.
        /// </summary>
        private void ExecuteSafe(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (OperationCanceledException e)
            {
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace + e.InnerException).SendDebugMessage();
            }
        }

        private void StartCommunication()
        {
            // A non-null _connectCts marks the loop as running, so a second start does nothing.
            if (this._connectCts != null)
            {
                return;
            }

            this._connectionThread = new Thread(ConnectionThreadRoutine)
                                        { Name = DriverConst.DriverShortName + @"ConnectionThread"};
            this._connectionThread.SetApartmentState(ApartmentState.MTA);

            this._connectCts = new CancellationTokenSource();
            // The token is passed as the thread's start object, and ConnectionThreadRoutine
            // unboxes it.
            this._connectionThread.Start(this._connectCts.Token);
        }

        private void StopCommunication()
        {
            if (this._connectCts == null)
            {
                return;
            }

            var cts = this._connectCts;
            var t = this._connectionThread;

            // The fields are cleared before Cancel, so a concurrent or repeated stop returns
            // early.
            this._connectionThread = null;
            this._connectCts = null;
            cts.Cancel();

            t.Join();

            // The source is disposed only after Join returns.
            cts.Dispose();
        }

        /// <summary>
        /// The order matters: InitCamerasState reads the map that LoadServerInfo has just refilled.
        /// </summary>
        private async Task InitAllCams(CancellationToken token)
        {
            await LoadServerInfo(token);
            InitCamerasState();
        }

        private async Task LoadServerInfo(CancellationToken token)
        {
            var list = await this.RestApi.GetCamerasList(this.HostName, this.Port, token);

            // The map is rebuilt under a lock so that channel selection never sees a half-filled
            // map.
            lock (this._availableCamsInfo)
            {
                this._availableCamsInfo.Clear();

                foreach (var cam in list)
                {
                    try
                    {
                        // A duplicate id or a missing status makes this entry fail. The failure is
                        // logged and the remaining cameras are still added.
                        this._availableCamsInfo.Add(cam.id, new CamInfo(cam.name, cam.id)
                        {
                            State = cam.status.state.ParseCamState(),
                            Enabled = cam.status.enabled,
                            TelemetryId = cam.settings?.telemetry_id
                        });
                    }
                    catch (Exception e)
                    {
                        (e.Message + e.StackTrace).SendDebugMessage();
                    }
                }
            }
        }

        private void InitCamerasState()
        {
            if (this._usedCams == null)
            {
                throw new Exception(@"Не задан список используемых камер");
            }

            // A camera the server did not list, or that is disabled there, is set offline.
            // Otherwise the camera takes the server's reported state.
            foreach (var cam in this._usedCams.Values)
            {
                var camInfo= this.GetAvailableCam(cam.Input);

                if (camInfo == null || !camInfo.Enabled)
                {
                    cam.State = CameraState.CameraOffline;
                }
                else
                {
                    cam.State = camInfo.State;
                }

                // Null when the server did not report the camera.
                cam.PtzControlId = camInfo?.TelemetryId;
            }
        }

        private void UpdateWindowSignalState(int input, bool isSignalLost )
        {
            var command = new SetSignalLostWindowCommand()
                {
                    CameraIndex = input,
                    RegistratorIP = this.HostName,
                    IsSignalLost = isSignalLost
                };
            command.Driver = DriverConst.Driver;
             // Sent without awaiting. The flag marks the window's signal as lost or restored.
             this.Messenger.Sender.SendCommandAsync(command);
        }

        /// <summary>
        /// Applies to stored Live windows for this host whose camera is configured.
        /// </summary>
        private void SetAllWindowsSignalStates(bool isSignalLost)
        {
            var lastWindows = this.Root?.OpenWindows?.GetItems(this.HostName);

            if (lastWindows == null)
            {
                return;
            }

            foreach (var item in lastWindows.Where(x => x != null && x.Type == StoredWindowType.Live))
            {
                var cam = this.GetUsedCam(item.CameraIndex);
                if (cam == null)
                {
                    continue;
                }
                this.UpdateWindowSignalState(cam.Input, isSignalLost);
            }
        }
        private void UpdateAllWindowsSignalStates()
        {
            var lastWindows = this.Root?.OpenWindows?.GetItems(this.HostName);

            if (lastWindows == null)
            {
                return;
            }

            foreach (var item in lastWindows.Where(x => x != null && x.Type == StoredWindowType.Live))
            {
                var cam = this.GetUsedCam(item.CameraIndex);
                if (cam == null)
                {
                    continue;
                }

                // The signal counts as lost only while the camera is in reconfiguration, which is
                // the state a DETACH event sets.
                this.UpdateWindowSignalState(cam.Input, cam.State == CameraState.CameraReconfiguration);
            }
        }

        /// <summary>
        /// The token is checked before each window. Live windows reopen as live video, and every
        /// other stored type reopens through OpenArchive with the stored item.
        /// </summary>
        public void RestoreLastWindows(CancellationToken token)
        {
            if (this.Root?.OpenWindows == null)
            {
                return;
            }

            foreach (var item in this.Root.OpenWindows.GetItems(this.HostName))
            {
                token.ThrowIfCancellationRequested();

                var camera = this.GetUsedCam(item.CameraIndex);

                if (camera == null)
                {
                    continue;
                }

                if (item.Type == StoredWindowType.Live)
                {
                    camera.OpenLive(false, false);
                    continue;
                }

                camera.OpenArchive(item);
            }
        }

        public void OnClientStarted(CancellationToken token)
        {
            // Windows are restored only while the server connection is working.
            if (State != RegistratorState.RegistratedWork)
            {
                return;
            }

            this.RestoreLastWindows(token);
        }

        /// <summary>
        /// Written by the connection loop and read under lock when channels are chosen.
        /// </summary>
        private readonly Dictionary<int, CamInfo> _availableCamsInfo; // Доступный список камер
        /// <summary>
        /// Filled once by Initialize and cleared by Done.
        /// </summary>
        private readonly Dictionary<int, Camera> _usedCams;           // используемые камеры

        private RegistratorState _state = RegistratorState.Undefined;

        private RestApiProxy _restApi;

        /// <summary>
        /// Non-null while the connection loop runs. Its token also bounds every REST wrapper below,
        /// so those wrappers expect StartCommunication to have run.
        /// </summary>
        private CancellationTokenSource _connectCts;
        /// <summary>
        /// Non-null while an event stream is active. It is linked to _connectCts.
        /// </summary>
        private CancellationTokenSource _eventsCts;
        private Thread _connectionThread;
        private Thread _serverEventsThread;

        public Task<bool> ExecutePtzCommand(PtzCommand cmd, int cameraInput, int speed)
        {
            return this.RestApi.SendPtzCommand(this.HostName, this.Port,
                        cameraInput, cmd.ParsePtzCmd(speed),
                        5_000, this._connectCts.Token);
        }

        /// <summary>
        /// The integer division comes first, so 75 becomes 7, which is then passed through
        /// NormalizeBound with bounds 1 and 10.
        /// </summary>
        public Task<bool> ExecutePtzPreset(int preset, int cameraInput, int speed)
        {
            var res_speed = (speed / 10).NormalizeBound(1, 10);

            return this.RestApi.SendPtzPreset(this.HostName, this.Port,
                cameraInput, preset, res_speed,
                this._connectCts.Token);
        }

        public Task<List<ArchiveRecordInfo>> GetArchiveIntervals(int camInput, DateTime start, DateTime end)
        {
            // Uses HttpPort, while the other wrappers use Port.
            return this.RestApi.GetArchiveIntervals(this.HostName, this.HttpPort, camInput, start, end, this._connectCts.Token);
        }

        public Task<byte[]> GetArchiveImage(int camInput, DateTime imageTime)
        {
            return this.RestApi.GetArchiveImage(this.HostName, this.Port, camInput, imageTime, this._connectCts.Token);
        }

        public Task<Boolean> StartRecord(int camInput)
        {
            return this.RestApi.SendStartRecord(this.HostName, this.Port, camInput, this._connectCts.Token);
        }

        public Task<Boolean> StartPreRecord(int camInput, int preRecordFragmentTime)
        {
            return this.RestApi.SendStartPreRecord(this.HostName, this.Port, camInput, preRecordFragmentTime, this._connectCts.Token);
        }

        public Task<Boolean> StopRecord(int camInput)
        {
            return this.RestApi.SendStopRecord(this.HostName, this.Port, camInput, this._connectCts.Token);
        }

        public Task<Boolean> RunMacros(int macrosIndex)
        {
            return this.RestApi.SendRunMacros(this.HostName, this.Port, macrosIndex, this._connectCts.Token);
        }
    }
}
