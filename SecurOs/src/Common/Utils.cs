/*
 * Stateless helpers shared across the driver, mostly written as extension methods. They map server
 * state and analytic event strings to enums, turn PTZ commands into speed vectors, validate IPv4
 * text, write to the debug log, read a process command line through WMI, re-encode images, and
 * serialize or deserialize JSON. The logging helpers tag every entry with the driver name from
 * DriverConst.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ESProm.Addons.NDebug.Common;
using Newtonsoft.Json;
using SecurOs.Client;
using SecurOs.Messages;
using SecurOsModels;
using Image = System.Drawing.Image;

namespace SecurOs.Common
{
    public static class Utils
    {
        /// <summary>
        /// Any unlisted string, including null, maps to Undefined instead of throwing, and only
        /// ALARMED yields Alarmed.
        /// </summary>
        public static CameraState ParseCamState(this string stateId)
        {
            switch (stateId)
            {
                case "DISARMED":
                case "ARMED":
                    return CameraState.Connected;
                case "DISARM_DETACHED":
                case "DETACHED":
                    return CameraState.Disconnected;
                case "ALARMED":
                    return CameraState.Alarmed;
                default:
                    return CameraState.Undefined;
            }
        }

        public static PtzVector ParsePtzCmd(this PtzCommand cmd, int speed)
        {
            // Integer division by ten, then a clamp to 1..10. For example, 45 gives 4, 5 gives 0
            // and then 1, and 250 gives 25 and then 10.
            int realSpeed = NormalizeBound(speed / 10, 1, 10);

            // Positive pan is right, positive tilt is up and positive zoom is in. Diagonals use
            // the same magnitude on both axes, and Stop returns zeros whatever the speed.
            switch (cmd)
            {
                case PtzCommand.Up:
                    return new PtzVector(0, realSpeed, 0);
                case PtzCommand.Left:
                    return new PtzVector(-realSpeed, 0, 0);
                case PtzCommand.Down:
                    return new PtzVector(0, -realSpeed, 0);
                case PtzCommand.Right:
                    return new PtzVector(realSpeed, 0, 0);
                case PtzCommand.Up_Left:
                    return new PtzVector(-realSpeed, realSpeed, 0);
                case PtzCommand.Down_Left:
                    return new PtzVector(-realSpeed, -realSpeed, 0);
                case PtzCommand.Up_Right:
                    return new PtzVector(realSpeed, realSpeed, 0);
                case PtzCommand.Down_Right:
                    return new PtzVector(realSpeed, -realSpeed, 0);
                case PtzCommand.Zoom_in:
                    return new PtzVector(0, 0, realSpeed);
                case PtzCommand.Zoom_out:
                    return new PtzVector(0, 0, -realSpeed);
                case PtzCommand.Stop:
                    return new PtzVector(0, 0, 0);
                default:
                    throw new ArgumentException($"Команда {cmd} не реализована");
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and any other string, including null, throws
        /// ArgumentException, unlike ParseCamState, which falls back to Undefined.
        /// </summary>
        public static AnalyticEventType ParseEventType(this string type)
        {
            switch (type)
            {
                case "crossCounter":
                    return AnalyticEventType.CounterObject;
                case "wrongDirection":
                    return AnalyticEventType.WrongDirection;
                case "dwelling":
                    return AnalyticEventType.Dwelling;
                case "crowd":
                    return AnalyticEventType.Crowd;
                case "running":
                    return AnalyticEventType.Running;
                case "leftObject":
                    return AnalyticEventType.LeftObject;
                case "removedObject":
                    return AnalyticEventType.RemovedObject;
                case "intrusion":
                    return AnalyticEventType.Intrusion;
                case "smoke":
                    return AnalyticEventType.Smoke;
                case "loitering":
                    return AnalyticEventType.Loitering;
                case "lineCross":
                    return AnalyticEventType.CrossLine;
                default:
                    throw new ArgumentException($"Не удалось определить тип события для параметра {type}");
            }
        }

        /// <summary>
        /// Accepts only four dot-separated integers each from 0 to 255.
        /// </summary>
        public static bool CheckIp(string address)
        {
            if (address == null)
            {
                return false;
            }

            string[] ip = address.Split('.');
            // int.TryParse accepts a sign and surrounding whitespace, so "+1" or " 1" pass as
            // parts, while the range check rejects "-1". An empty part, as in "1..2.3", fails
            // TryParse.
            return (ip.Length == 4) && (ip.All(n => int.TryParse(n, out _)) && ip.Select(int.Parse).All(n => n >= 0 && n < 256));
        }

        public static bool IsConnected(this CameraState state)
        {
            // AlarmDetached counts as connected, while Disconnected, Undefined and any other value
            // give false.
            switch (state)
            {
                case CameraState.Connected:
                case CameraState.Alarmed:
                case CameraState.AlarmDetached:
                    return true;

                case CameraState.Disconnected:
                case CameraState.Undefined:
                    return false;

                default:
                    return false;
            }
        }

        public static void LogEvent(string message, NDebugColor color = NDebugColor.Yellow)
        {
            // Records the message as an error-type event in the NDebug event log under the driver
            // name.
            NDebugCommon.LogEvent(LogEventType.Error, DriverConst.DriverName, message);
        }

        public static void SendDebugMessage(this string message, NDebugColor color = NDebugColor.Yellow)
        {
            // Prefixes the current user name so debug output from different sessions can be told
            // apart.
            NDebugCommon.OutputDebugEvent(color, Environment.UserName + ": " + message, DriverConst.DriverName);
        }

        public static string GetCommandLineWmi(Process process)
        {
            using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(
                $"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {process.Id}"))
            {
                using (System.Management.ManagementObjectCollection objects = searcher.Get())
                {
                    // Returns null when WMI finds no row for the id, for example after the process
                    // has exited, or when the CommandLine property is null.
                    return objects.Cast<System.Management.ManagementBaseObject>().SingleOrDefault()?["CommandLine"]?.ToString();
                }
            }
        }

        public static byte[] ImageToByteArray(Image imageIn, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                imageIn.Save(ms, format);
                return ms.ToArray();
            }
        }


        public static Image ByteArrayToImage(byte[] byteArrayIn)
        {
            // Image.FromStream needs its stream to stay open for the image's lifetime, which is
            // why the MemoryStream is not disposed here.
            return Image.FromStream(new MemoryStream(byteArrayIn));
        }
        /// <summary>
        /// Keeps the pixel dimensions and only re-encodes as JPEG at the given quality, clamped to
        /// 1..100, so 0 becomes 1 and 150 becomes 100. LastOrDefault takes the last registered
        /// encoder with the JPEG MIME type.
        /// </summary>
        public static byte[] ResizeJpeg(byte[] imageArray, int quality)
        {
            using System.Drawing.Image image = ByteArrayToImage(imageArray);
            var imageCodecInfos = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();

            var jpegEncoder = imageCodecInfos.LastOrDefault(e => e.MimeType == "image/jpeg");

            int qualityVal = NormalizeBound(quality, 1, 100);
            var encoderParameters = new System.Drawing.Imaging.EncoderParameters { Param = { [0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)qualityVal) } };

            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, jpegEncoder, encoderParameters);
                return ms.ToArray();
            }
        }

        public static int NormalizeBound(this int value, int min, int max)
        {
            // Clamps value into min..max, so 5 with bounds 1 and 10 stays 5, and 12 becomes 10.
            return value < min ? min : (value > max ? max : value);
        }

        public static T DeserializeFromStream<T>(Stream stream)
        {
            var serializer = new JsonSerializer();
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // read again after this call.
            using (var sr = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<T>(jsonTextReader);
            }
        }

        public static T DeserializeFromStream<T>(Stream stream, out string msg)
        {
            // The whole stream is read into msg first, so the caller gets the raw JSON text
            // alongside the decoded object; the stream ends up closed.
            msg = StreamToText(stream);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(msg);
        }

        /// <summary>
        /// JSON-представление объекта (контракты сокета сервера)
        /// </summary>
        public static string ToJsonString(this object value) => JsonConvert.SerializeObject(value);

        /// <summary>
        /// JSON-представление объекта в UTF-8 для отправки в WebSocket
        /// </summary>
        public static ArraySegment<byte> ToArraySegment(this object value) =>
            new ArraySegment<byte>(System.Text.Encoding.UTF8.GetBytes(value.ToJsonString()));

        /// <summary>
        /// Подключение сокета, которое ждёт не дольше timeout
        /// </summary>
        public static void Connect(this System.Net.Sockets.Socket socket, System.Net.EndPoint endPoint, TimeSpan timeout)
        {
            // Starts an asynchronous connect and blocks on its wait handle for at most timeout. On
            // timeout the socket is closed, which makes it unusable, and a TimeoutException is
            // thrown; otherwise EndConnect completes the connect and rethrows any connect error,
            // such as a refusal.
            var result = socket.BeginConnect(endPoint, null, null);
            if (!result.AsyncWaitHandle.WaitOne(timeout))
            {
                socket.Close();
                throw new TimeoutException("Истекло время подключения к " + endPoint);
            }
            socket.EndConnect(result);
        }

        public static string StreamToText(Stream stream)
        {
            // Reads to the end, and disposing the reader also closes the stream.
            using (var sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
