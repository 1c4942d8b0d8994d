/*
 * Talks to the licence server over HTTP with HttpWebRequest: Ping calls the runtime ping endpoint,
 * and GetLatestVersion reads an application's latest-version record. Both call Setup first, and
 * Setup acts only once per process, pushing ConnectionLimit into
 * ServicePointManager.DefaultConnectionLimit. Request, status and parse failures are caught,
 * written to the debug output and returned as false or a Failed status rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Pribedex
{
    [DataContract]
    class ResultVersion
    {
        [DataMember]
        public string version = "";

        [DataMember]
        public string downloadPath = "";

        [DataMember]
        public string setupFilePath = "";
    }

    /// <summary>
    /// Status starts as Failed, so an instance whose request did not complete reads as a failure
    /// with empty strings.
    /// </summary>
    public class ResulttLatestVersion
    {
        public ApiStatus Status { get; set; } = ApiStatus.Failed;

        public string Version { get; set; } = string.Empty;

        public string DownloadPath { get; set; } = string.Empty;

        public string SetupFilePath { get; set; } = string.Empty;
    }

    public static class WebApi
    {
        /// <summary>
        /// Milliseconds, applied as HttpWebRequest.Timeout on each request. It is read again on
        /// every call, so a change made after Setup still takes effect.
        /// </summary>
        public static int ServerTimeout { get; set; } = 5000;

        public static int ConnectionLimit { get; set; } = 2;

        public static int ConnectionCheckInterval { get; set; } = 5000;

        public static int ConnectionCheckTrials { get; set; } = 10;

        private static bool _setup = false;

        /// <summary>
        /// Only the first call has any effect; later calls return at once. Because both requests
        /// call Setup with the current property values, a ConnectionLimit changed after the first
        /// request, say from 2 to 8, never reaches ServicePointManager.
        /// </summary>
        public static void Setup(int timeout, int connectionLimit)
        {
            if (_setup)
            {
                return;
            }

            ServerTimeout = timeout;
            ConnectionLimit = connectionLimit;
            ServicePointManager.DefaultConnectionLimit = ConnectionLimit;
            _setup = true;
        }

        public static bool Ping(string serverUrl)
        {
            Setup(ServerTimeout, ConnectionLimit);
            var isSucceeded = false;
            try
            {
                var webReq = (HttpWebRequest)WebRequest.Create(serverUrl + "/runtime/ping");
                webReq.Timeout = ServerTimeout;
                webReq.Method = "GET";
                HttpWebResponse myRes = (HttpWebResponse)webReq.GetResponse();
                // GetResponse throws a WebException for 4xx and 5xx replies, so those end in the
                // catch; this comparison only turns away success codes other than 200, such as
                // 204.
                isSucceeded = myRes.StatusCode == HttpStatusCode.OK;
                myRes.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception (Ping) : "+ ex.Message);
                isSucceeded = false;
            }
            return isSucceeded;
        }

        public static ResulttLatestVersion GetLatestVersion(string appId, string serverUrl)
        {
            Setup(ServerTimeout, ConnectionLimit);

            var results = new ResulttLatestVersion();

            try
            {
                var webReq = (HttpWebRequest)WebRequest.Create(serverUrl + "/runtime/applications/" + appId + "/latest-version");
                webReq.Timeout = ServerTimeout;
                webReq.Method = "GET";
                using HttpWebResponse myRes = (HttpWebResponse)webReq.GetResponse();
                using Stream resStream = myRes.GetResponseStream();
                var serializer = new DataContractJsonSerializer(typeof(ResultVersion));
                var response = (ResultVersion)serializer.ReadObject(resStream);
                // Status becomes Succeed only after the body has been parsed without an exception;
                // the three strings are copied as read.
                results.Status = ApiStatus.Succeed;
                results.Version = response.version;
                results.DownloadPath = response.downloadPath;
                results.SetupFilePath = response.setupFilePath;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception (GetLatestVersion) : " + ex.Message);
                results.Status = ApiStatus.Failed;
            }

            return results;
        }
    }

    class ResultCode
    {
        public const string Succeed = "200";
        public const string Failed = "400";
        public const string ServerError = "500";
    }
}
