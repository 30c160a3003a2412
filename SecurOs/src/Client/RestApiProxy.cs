/*
 * Wraps one HttpClient that carries network credentials and a JSON Accept header, and turns each
 * server operation into an HTTP request. These operations are listing users and cameras, reading
 * archive intervals and images, starting and stopping recording, running macros and driving PTZ
 * cameras, each against a host and port given on the call. Replies pass through the ReadResponse
 * family, which maps 401 to UnauthorizedAccessException, 404 to ResourceNotFoundException and any
 * other non-200 status to a general Exception carrying the server's body. Command methods judge
 * success by searching the reply text for "success". Dispose releases the handler and the client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SecurOs.Common;
using SecurOs.Contracts;
using SecurOs.LocalSettings;


namespace SecurOs.Client
{
    public class RestApiProxy : IDisposable
    {
        private readonly HttpClientHandler _httpClientHandler;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// DefaultConnectionLimit is a process-wide ServicePointManager setting, so assigning it
        /// here affects every HTTP client in the process, not only this instance. The credentials
        /// sit on the handler, so every request through _httpClient offers the same login.
        /// </summary>
        public RestApiProxy(string login, string password)
        {
            ServicePointManager.DefaultConnectionLimit = 5;

            _httpClientHandler = new HttpClientHandler
            {
                Credentials = new NetworkCredential(login, password)
            };

            _httpClient = new HttpClient(_httpClientHandler);

            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Serializes serializableData as the JSON request body and decodes an OK reply into T
        /// through ReadResponse&lt;T&gt;.
        /// </summary>
        private async Task<T> PostAsJson<T>(string request, object serializableData, CancellationToken token)
        {
            return await ReadResponse<T>(await _httpClient.PostAsJsonAsync(request, serializableData, token).ConfigureAwait(false)).ConfigureAwait(false); 
        }

        private async Task<string> PostAsync(string request, HttpContent content, CancellationToken token)
        {
            return await ReadResponse(await _httpClient.PostAsync(request, content, token).ConfigureAwait(false)).ConfigureAwait(false);
        }

        private async Task<T> GetAsync<T>(string request, CancellationToken token)
        {
            return await ReadResponse<T>(await _httpClient.GetAsync(request, token));
        }

        /// <summary>
        /// Only 200 OK counts as success; other 2xx codes such as 201 or 204 fall to the default
        /// branch and throw. The body is read for the message only in the default branch, so the
        /// 401 and 404 exceptions carry no server text.
        /// </summary>
        private static async Task<string> ReadResponse(HttpResponseMessage msg)
        {
            switch (msg.StatusCode)
            {
                case HttpStatusCode.OK:
                    return await msg.Content.ReadAsStringAsync();

                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedAccessException("Неверный логин или пароль");

                case HttpStatusCode.NotFound:
                    throw new ResourceNotFoundException("Указанный ресурс не найден " + msg.ReasonPhrase);

                default:
                    var reason=await msg.Content.ReadAsStringAsync();
                    throw new Exception($"Ошибка при отправке запроса {msg.StatusCode}: {msg.ReasonPhrase}, Server Message :{reason}");
            }
        }

        /// <summary>
        /// Uses the same status mapping as ReadResponse but returns the raw body bytes, which image
        /// downloads need.
        /// </summary>
        private static async Task<byte[]> ReadResponseByte(HttpResponseMessage msg)
        {
            switch (msg.StatusCode)
            {
                case HttpStatusCode.OK:
                    return await msg.Content.ReadAsByteArrayAsync();

                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedAccessException("Неверный логин или пароль");

                case HttpStatusCode.NotFound:
                    throw new ResourceNotFoundException("Указанный ресурс не найден " + msg.ReasonPhrase);

                default:
                    var reason = await msg.Content.ReadAsStringAsync();
                    throw new Exception($"Ошибка при отправке запроса {msg.StatusCode}: {msg.ReasonPhrase}, Server Message :{reason}");
            }
        }

        /// <summary>
        /// ReadAsAsync picks a formatter from the response content type, which is how the JSON body
        /// becomes T; error mapping matches the other readers.
        /// </summary>
        private static async Task<T> ReadResponse<T>(HttpResponseMessage msg)
        {
            switch (msg.StatusCode)
            {
                case HttpStatusCode.OK:
                    return await msg.Content.ReadAsAsync<T>();

                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedAccessException("Неверный логин или пароль");

                case HttpStatusCode.NotFound:
                    throw new ResourceNotFoundException("Указанный ресурс не найден " + msg.ReasonPhrase);

                default:
                    var reason = await msg.Content.ReadAsStringAsync();
                    throw new Exception($"Ошибка при отправке запроса {msg.StatusCode}: {msg.ReasonPhrase}, Server Message :{reason}");
            }
        }

        public Task<SecurOsUsersResponse> GetUsersList(string host, int port, CancellationToken token)
        {
            return GetAsync<SecurOsUsersResponse>($"http://{host}:{port}/api/v1/persons", token);
        }

        /// <summary>
        /// The null-conditional yields null when the decoded response itself is null; otherwise it
        /// returns the camera list from data.
        /// </summary>
        public async Task<List<SecurOsCamera>> GetCamerasList(string host, int port, CancellationToken token)
        {
            return (await GetAsync<SecurOsCamerasResponse>($"http://{host}:{port}/api/v1/cameras", token))?.data;
        }

        public async Task<List<ArchiveRecordInfo>> GetArchiveIntervals(string host, int rtspServerHttpPort, int camInput, DateTime startDateTime, DateTime endDate, CancellationToken token)
        {
            // Both timestamps use invariant culture so the query text does not depend on the
            // machine's locale, and min_gap=2 is sent as a fixed value.
            string url = $"http://{host}:{rtspServerHttpPort}/control?method=get_archive_info&id={camInput}&min_gap=2&from={startDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}" +
                         $"&to={endDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}";
            
            // This reply is XML rather than JSON, so it is read as plain text and parsed by
            // XmlHelper; a null result from deserialization returns null.
            var result = await ReadResponse(await _httpClient.GetAsync(url, token));

            return XmlHelper.DeserializeObject<SecurOs.Contracts.ArchiveRecords>(result)?.ArchiveInfos;
        }

        public async Task<byte[]> GetArchiveImage(string host, int port, int camInput, DateTime imageDateTime, CancellationToken token)
        {
            // The request is bounded by this 12000 ms source; its token, not the caller's, is the
            // one passed to GetAsync.
            using var cancellationTokenSource = new CancellationTokenSource(12000);

            // The timestamp uses the compact form with milliseconds, yyyyMMddTHHmmss.fff, in
            // invariant culture.
            string url = $"http://{host}:{port}/api/v2/cameras/" +
                         $"{camInput}/" +
                         $"image/{imageDateTime.ToString("yyyyMMddTHHmmss.fff", CultureInfo.InvariantCulture)}";
            byte[] result = null;
            // Any failure, including timeout, 401 or 404, is only logged as a debug message, and
            // the method returns null, so callers must check for null.
            try
            {
                result = ReadResponseByte(await _httpClient.GetAsync(url, cancellationTokenSource.Token)).Result;
                
            }
            catch (Exception x)
            {
                Utils.SendDebugMessage($"Ошибка получения фотографии - сервер {host} не вернул изображение камеры {camInput} за заданное время. " + x.Message);
            }

            return result;

        }

        /// <summary>
        /// Sends an empty POST and returns true only when the reply contains "success" anywhere,
        /// case-sensitively. A non-OK status throws from ReadResponse instead of returning false.
        /// </summary>
        public async Task<bool> SendStartRecord(string host, int port, int camIndex, CancellationToken token)
        {
            string uri = $"http://{host}:{port}/api/v1/cameras/{camIndex}/recording/rec";
            string result = await PostAsync(uri, null, token).ConfigureAwait(false);

            return result != null && Regex.IsMatch(result, "success");
        }

        public async Task<bool> SendStartPreRecord(string host, int port, int camIndex, int preRecordFragmentTime, CancellationToken token)
        {
            // The rollback point is local time minus preRecordFragmentTime seconds. For example, a
            // value of 10 at 12:00:30 sends T12:00:20.
            string preRecTime = (DateTime.Now - TimeSpan.FromSeconds(preRecordFragmentTime)).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            string uri = $"http://{host}:{port}/api/v1/cameras/{camIndex}/recording/rec_rollback?rollback_time_abs={preRecTime}";
            string result = await PostAsync(uri, null, token).ConfigureAwait(false);

            return result != null && Regex.IsMatch(result, "success");
        }

        public async Task<bool> SendStopRecord(string host, int port, int camIndex, CancellationToken token)
        {
            string uri = $"http://{host}:{port}/api/v1/cameras/{camIndex}/recording/rec_stop";
            string result = await PostAsync(uri, null, token).ConfigureAwait(false);

            return result != null && Regex.IsMatch(result, "success");
        }

        public async Task<bool> SendRunMacros(string host, int port, int macrosIndex, CancellationToken token)
        {
            // The macro id is sent as "1." followed by the index, so macrosIndex 7 becomes 1.7.
            string uri = $"http://{host}:{port}/api/v1/macros/1.{macrosIndex}/run";
            string result = await PostAsync(uri, null, token).ConfigureAwait(false);
            return result != null && Regex.IsMatch(result, "success");
        }

        public async Task<bool> SendPtzCommand(string host, int port, int camIndex, PtzVector vector, int durationMs, CancellationToken token)
        {
            // The speeds come straight from the vector, as produced by Utils.ParsePtzCmd in the
            // range -10 to 10, and durationMs is sent unchanged.
            string uri = $"http://{host}:{port}/api/v2/cameras/{camIndex}/ptz/move?pan_speed={vector.PanSpeed}&tilt_speed={vector.TiltSpeed}&zoom_speed={vector.ZoomSpeed}&duration={durationMs}";

            string result = await PostAsync(uri, null, token).ConfigureAwait(false);
            return result != null && Regex.IsMatch(result, "success");
        }

        public async Task<bool> SendPtzPreset(string host, int port, int camIndex, int preset, int speed, CancellationToken token)
        {
            string uri = $"http://{host}:{port}/api/v2/cameras/{camIndex}/ptz/presets/recall?preset={preset}&pt_speed={speed}";

            string result = await PostAsync(uri, null, token).ConfigureAwait(false);
            return result != null && Regex.IsMatch(result, "success");
        }

        public Task<SocketEventTokenResponse> GetSocketEventToken(string host, int port, CancellationToken token)
        {
            // Fetches the token used to authorize the event socket; it is decoded like the other
            // typed GET replies.
            return GetAsync<SocketEventTokenResponse>($"http://{host}:{port}/api/v1/ws_auth", token);
        }

        /// <summary>
        /// The handler and the client are both created and owned by this instance, so both are
        /// released here.
        /// </summary>
        public void Dispose()
        {
            _httpClientHandler?.Dispose();
            _httpClient?.Dispose();
        }
    }
}
