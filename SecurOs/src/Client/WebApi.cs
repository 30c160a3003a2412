/*
 * Static HTTP helpers built on WebRequest. Each request carries NetworkCredential authentication
 * and an Accept header for JSON, and most use the shared 10 s timeout. The two GetServerResponse
 * overloads send the request and return the open response; they turn HTTP 401 and 404 into
 * UnauthorizedAccessException and ResourceNotFoundException and rethrow other failures. The Get,
 * Post and PostJson helpers read the whole body as a string and close both the reader and the
 * response. GetServerData<T> and JsonDeserialize add Json.NET deserialization on top.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using SecurOs.Common;

namespace SecurOs.Client
{
    /// <summary>
    /// Вспомогательные методы HTTP-запросов к серверу
    /// </summary>
    public class WebApi
    {
        /// <summary>
        /// Полная строка запроса, начиная с http 
        /// login, password - http authentification параметры
        /// </summary>
        public static bool PutServerRequest(string msgToSend, string login, string password)
        {
            // A null URL returns false; WebRequest.Create sits outside the try, so a malformed URL
            // throws instead of returning false.
            if (msgToSend != null)
            {
                var remoteReq = WebRequest.Create(msgToSend);
                remoteReq.Credentials = new NetworkCredential(login, password);
                remoteReq.Method = "PUT";
                // RESPONSE_WAIT_TIME is 10000 ms, so the request gives up after 10 s.
                remoteReq.Timeout = RESPONSE_WAIT_TIME;//ms
                (remoteReq as HttpWebRequest).Accept = "application/json";
                WebResponse remoteResp = null;
                try
                {
                    // Any failure to get a response, including an HTTP error status, makes the
                    // method return false.
                    remoteResp = remoteReq.GetResponse();
                }
                catch (Exception)
                {
                    if (remoteResp != null)
                    {
                        remoteResp.Close();
                    }
                    return false;
                }
               
                // The body is read and discarded; success means only that a response arrived.
                StreamReader readStream = new StreamReader(remoteResp.GetResponseStream());
                readStream.ReadToEnd(); 
                readStream.Close();
                remoteResp.Close();
                return true;
            }
            return false;
        }

        public static string GetServerData(string msgToSend, string login, string password)
        {
            // Goes through the overload that uses a timeout and no body; null comes back only for
            // a null URL, and HTTP errors propagate as exceptions.
            var remoteResp = GetServerResponse(msgToSend, login, password, true, "GET");
            if (remoteResp == null)
            {
                return null;
            }

            StreamReader readStream = null;
            try
            {
                readStream = new StreamReader(remoteResp.GetResponseStream());
                // The finally block still runs after this return, closing the reader first and
                // then the response.
                return readStream.ReadToEnd();
            }
            finally
            {
                if (readStream != null)
                {
                    readStream.Close();
                }
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }

            }
        }

        public static string PostServerData(string msgToSend, string login, string password)
        {
            // Same as GetServerData but with POST and an empty body (ContentLength 0).
            var remoteResp = GetServerResponse(msgToSend, login, password, true, "POST");
            if (remoteResp == null)
            {
                return null;
            }

            StreamReader readStream = null;
            try
            {
                readStream = new StreamReader(remoteResp.GetResponseStream());
                return readStream.ReadToEnd();
            }
            finally
            {
                if (readStream != null)
                {
                    readStream.Close();
                }
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }

            }
        }

        public static string PostJsonData(string msgToSend, string login, string password, object command)
        {
            var content = JsonConvert.SerializeObject(command);
            // Passing a string as the fourth argument selects the overload that writes the JSON
            // text as the request body.
            var remoteResp = GetServerResponse(msgToSend, login, password, "POST", content);
            if (remoteResp == null)
            {
                return null;
            }

            StreamReader readStream = null;
            try
            {
                readStream = new StreamReader(remoteResp.GetResponseStream());
                return readStream.ReadToEnd();
            }
            finally
            {
                if (readStream != null)
                {
                    readStream.Close();
                }
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }

            }
        }

        public static T GetServerData<T>(string msgToSend, string login, string password)
        {
            // A null string, which happens only for a null URL, gives default(T), for example null
            // for a class or 0 for int; malformed JSON throws here.
            var data = GetServerData(msgToSend, login, password);
            if (data == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(data);
        }

        public static T JsonDeserialize<T>(string msg)
        {
            try
            {
                // Any deserialization error is swallowed, and default(T) is returned instead.
                return JsonConvert.DeserializeObject<T>(msg);
            }
            catch (Exception)
            {
                //ignore
            }

            return default(T);
        }

        public static WebResponse GetServerResponse(string msgToSend, string login, string password, string method, string content)
        {
            if (msgToSend == null)
            {
                return null;
            }
            // ContentLength is set from the UTF-8 byte count, not the character count; for
            // example, the one-character string "é" gives 2 bytes. A null content throws
            // ArgumentNullException from GetBytes.
            var requestData = System.Text.Encoding.UTF8.GetBytes(content);
            WebRequest remoteReq = WebRequest.Create(msgToSend);
            remoteReq.Timeout = RESPONSE_WAIT_TIME;//ms
            remoteReq.Method = method;
            (remoteReq as HttpWebRequest).Accept = "application/json";
            remoteReq.Credentials = new NetworkCredential(login, password);
            remoteReq.ContentLength = requestData.Length;
            // The body is written before GetResponse and outside the try, so errors while writing
            // propagate unchanged rather than being mapped to 401 or 404.
            using (Stream newStream = remoteReq.GetRequestStream())
            {
                newStream.Write(requestData, 0, requestData.Length);
            }

            WebResponse remoteResp = null;
            try
            {
                remoteResp = remoteReq.GetResponse();
            }
            catch (WebException httpEx)
            {
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }
                // A WebException without an HTTP response, such as a timeout or a failed
                // connection, is rethrown as it is.
                var response = httpEx.Response as HttpWebResponse;
                if (response == null)
                {
                    throw;
                }

                // 401 and 404 become exceptions of their own types so callers can tell them apart.
                // The error response is closed, so its connection is free for the next request.
                using (response)
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new UnauthorizedAccessException("Неверный логин или пароль");
                    case HttpStatusCode.NotFound:
                        throw new ResourceNotFoundException("Запрошенные данные не обнаружены");
                }

                // Any status other than 401 or 404 rethrows the original WebException after its
                // response has been disposed.
                throw;
            }
            catch (Exception)
            {
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }
                throw;
            }
            // The caller owns the returned response and must close it.
            return remoteResp;
        }

        /// <summary>
        /// Полная строка запроса, начиная с http 
        /// login, password - http authentification параметры
        /// </summary>
        /// <param name="password"></param>
        /// <param name="login"></param>
        /// <param name="method"></param>
        /// <param name="msgToSend"></param>
        /// <returns></returns>
        public static WebResponse GetServerResponse(string msgToSend, string login, string password, bool useTimeout = true, string method = "GET")
        {
            // A null URL returns null without sending anything; every other failure surfaces as an
            // exception.
            if (msgToSend == null)
                return null;

            WebRequest remoteReq = WebRequest.Create(msgToSend);
            // With useTimeout false, the request keeps WebRequest's default timeout instead of
            // RESPONSE_WAIT_TIME.
            if (useTimeout)
            {
                remoteReq.Timeout = RESPONSE_WAIT_TIME;//ms

            }

            remoteReq.Method = method;

            (remoteReq as HttpWebRequest).Accept = "application/json";
            remoteReq.Credentials = new NetworkCredential(login, password);
            // No body is sent; this overload is used for GET and for body-less POST.
            remoteReq.ContentLength = 0;

            WebResponse remoteResp = null;
            try
            {
                remoteResp = remoteReq.GetResponse();
            }
            catch (WebException httpEx)
            {
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }
                var response = httpEx.Response as HttpWebResponse;
                if (response == null)
                {
                    throw;
                }

                // Maps status codes the same way as the content overload: 401 and 404 get their
                // own exception types, and other codes rethrow.
                using (response)
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new UnauthorizedAccessException("Неверный логин или пароль");
                    case HttpStatusCode.NotFound:
                        throw new ResourceNotFoundException("Запрошенные данные не обнаружены");
                }

                throw;
            }
            catch (Exception)
            {
                if (remoteResp != null)
                {
                    remoteResp.Close();
                }
                throw;
            }
            return remoteResp;
        }

        /// <summary>
        /// Shared by every request in this class, in milliseconds; the field is static and not
        /// readonly.
        /// </summary>
        private static int RESPONSE_WAIT_TIME = 10000; //10s
    }
}
