/*
 * Static helpers that call the server directly through WebApi, passing login and password on each
 * call, with no shared state or connection loop. Each builds its URL from host and port. Success
 * is decided by a "success" value, either in the status field or anywhere in the response text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using SecurOs.Common;
using SecurOs.Contracts;
using SecurOs.Messages.Common;
using SecurOsModels;

namespace SecurOs.Client
{
    public class ServerSdk
    {
        /// <summary>
        /// Returns true only for a case-insensitive "success" status. A null response or any
        /// exception gives false, and the exception is logged.
        /// </summary>
        public static bool CheckServerConnected(string host, int port, string login, string password)
        {
            try
            {
                return
                    (string
                        .Compare(
                            WebApi
                                .GetServerData<SecurOsUsersResponse>(
                                    $@"http://{host}:{port}/api/v1/persons",
                                    login, password
                                )?.status,
                            @"success",
                            StringComparison.InvariantCultureIgnoreCase
                        ) == 0);
            }
            catch (Exception e)
            {
                (e.Message + e.StackTrace + e.InnerException).SendDebugMessage();
            }

            return false;

        }

        /// <summary>
        /// Throws when the connection fails. The socket is disposed either way, so returning
        /// normally means the port accepted a TCP connection.
        /// </summary>
        public static void CheckSocket(string host, int socketPort, int timeoutSec = 5)
        {
            // IPAddress.Parse accepts only a literal IP, so a host name throws here before any
            // socket is made.
            System.Net.IPEndPoint ipep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(host), socketPort);
            var s = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

            try
            {
                s.Connect(ipep, TimeSpan.FromSeconds(timeoutSec));
            }
            finally
            {
                s?.Dispose();
            }
                
        }

        /// <summary>
        /// Returns an empty list when the response has no data. Request exceptions are not caught
        /// here and reach the caller.
        /// </summary>
        public static List<CamInfo> GetServerCams(string host, int port, string login, string password)
        {
            var result = new List<CamInfo>();

            var response = WebApi
                            .GetServerData<SecurOsCamerasResponse>(
                                $@"http://{host}:{port}/api/v1/cameras",
                                login, password
                            );

            if (response.data == null || response.data.Count < 1)
            {
                return result;
            }

            result.AddRange(response.data?.Select(x => new CamInfo(x.name, x.id)
            {
                State = x.status.state.ParseCamState(),
                Enabled = x.status.enabled,
                TelemetryId = x.settings.telemetry_id
            }));


            return result;
        }

        /// <summary>
        /// Requests archive intervals with min_gap=2. Both bounds are formatted as yyyy-MM-dd
        /// HH:mm:ss with the invariant culture. A not-found response returns empty records
        /// silently. Other errors are logged and also return empty records.
        /// </summary>
        public static SecurOs.Contracts.ArchiveRecords GetArchiveIntervals(
            string host, int httpPortRtspServer, string login, string password,
            int camInput, DateTime startDateTime, DateTime endDate)
        {
            try
            {
                return LocalSettings.XmlHelper.DeserializeObject<SecurOs.Contracts.ArchiveRecords>(
                    WebApi.GetServerData(
                        $@"http://{host}:{httpPortRtspServer}/control?method=get_archive_info&id={camInput}&min_gap=2&from=" +
                        startDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) +
                        @"&to=" + endDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                        login, password));
            }
            catch (ResourceNotFoundException)
            {
            }
            catch (Exception e)
            {
                e.Message.SendDebugMessage();
            }
            return new SecurOs.Contracts.ArchiveRecords();
        }

        public static bool SendPtzCommand(string host, int port,
                        string login, string password, 
                        int camInput,
                        PtzCommand cmd,
                        int speed)
        {
            // ParsePtzCmd turns the command and speed into pan, tilt and zoom speeds for the query
            // string.
            var vector = cmd.ParsePtzCmd(speed);

            string res = WebApi.PostServerData(
                $@"http://{host}:{port}/api/v2/cameras/{camInput}/ptz/move" +
                            $@"?pan_speed={vector.PanSpeed}" +
                            $@"&tilt_speed={vector.TiltSpeed}" +
                            $@"&zoom_speed={vector.ZoomSpeed}&duration=5000",
                login, password);

            // The regex matches "success" anywhere in the body, not just in a status field.
            return (res != null && System.Text.RegularExpressions.Regex.IsMatch(res, @"success"));
        }

        public static bool SendPtzPreset(string host, int port,
                        string login, string password, 
                        int camInput, int preset, int speed)
        {
            // The speed is sent unchanged as pt_speed.
            string res = WebApi.PostServerData(
                $@"http://{host}:{port}/api/v2/cameras/{camInput}/ptz/presets/recall" +
                        $@"?preset={preset}" +
                        $@"&pt_speed={speed}",
                login, password);

            return (res != null && System.Text.RegularExpressions.Regex.IsMatch(res, @"success"));
        }

        public static bool SubscribeEvent(string host, int port,
                        string login, string password,
                        SubscribeBody subscribe)
        {
            // The subscription body is posted as JSON, and the result is read by the same text
            // match as the PTZ calls.
            string res = WebApi.PostJsonData(
                $@"http://{host}:{port}/api/v1/events/subscriptions",
                login, password, 
                subscribe);

            return (res != null && System.Text.RegularExpressions.Regex.IsMatch(res, @"success"));
        }
    }
}
