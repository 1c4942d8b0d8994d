// Stand-in for the local licensing runtime (pipe PribedexRuntimeService3) and the licence
// server's web API on 127.0.0.1. It is not the real runtime: it scans itself, pings and reads
// latest versions for real, and refuses every sign-in, licence, session, trial, seed and
// activation command.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace PribedexRuntimeStub
{
    static class Program
    {
        const string Version = "3.0.0";
        static readonly string Folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        static void Main()
        {
            // The web API's port is a setting: PRIBEDEX_STUB_PORT, 50780 when unset.
            int port = int.Parse(Environment.GetEnvironmentVariable("PRIBEDEX_STUB_PORT") ?? "50780");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() => ServeApi(listener)) { IsBackground = true }.Start();
            Console.WriteLine("stand-in runtime: pipe PribedexRuntimeService3, web API on port " + port);
            while (true)
            {
                var pipe = new NamedPipeServerStream("PribedexRuntimeService3", PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
                pipe.WaitForConnection();
                ThreadPool.QueueUserWorkItem(_ => Answer(pipe));
            }
        }

        static void Answer(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                string reply;
                try
                {
                    reply = Handle(JObject.Parse(new StreamReader(pipe).ReadLine() ?? "{}")).ToString(Formatting.None);
                }
                catch (Exception ex)
                {
                    reply = Reply(-1, ex.Message).ToString(Formatting.None);
                }
                var writer = new StreamWriter(pipe);
                writer.Write(reply);
                writer.Flush();
            }
        }

        static JObject Reply(int status, string message)
        {
            return new JObject { ["status"] = status, ["message"] = message };
        }

        static JObject Handle(JObject request)
        {
            int command = (int?)request["command"] ?? 0;
            string serverUrl = (string)request["serverUrl"] ?? "";
            switch (command)
            {
                case 100: // ScanRuntime
                    var scan = Reply(0, "");
                    string required = (string)request["requiredVersion"];
                    if (!string.IsNullOrEmpty(required) && new Version(required) > new Version(Version))
                    {
                        scan = Reply(-2003, "runtime " + Version + " is older than " + required);
                    }
                    string self = Process.GetCurrentProcess().MainModule.FileName;
                    scan["version"] = Version;
                    scan["deviceKey"] = DeviceKey();
                    scan["runtimePath"] = Assembly.GetExecutingAssembly().Location;
                    scan["agentPath"] = self;
                    scan["consolePath"] = self;
                    scan["isActiveAgent"] = true;
                    scan["isActiveConsole"] = true;
                    return scan;
                case 110: // ValidateInput: only the server URL is checked here.
                    if ((bool?)request["hasServerUrl"] == true && !Uri.TryCreate(serverUrl, UriKind.Absolute, out _))
                    {
                        return Reply(-1101, "invalid server URL: " + serverUrl);
                    }
                    return Reply(0, "");
                case 200: // Ping
                    try
                    {
                        Get(serverUrl + "/runtime/ping");
                        return Reply(0, "");
                    }
                    catch (Exception ex)
                    {
                        return Reply(-3000, ex.Message);
                    }
                case 700: // GetLatestVersion
                    try
                    {
                        var record = JObject.Parse(Get(serverUrl + "/runtime/applications/" + (string)request["applicationId"] + "/latest-version"));
                        var latest = Reply(0, "");
                        latest["latestVersion"] = record["version"];
                        return latest;
                    }
                    catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                    {
                        return Reply(-5004, "application not found");
                    }
                    catch (Exception ex)
                    {
                        return Reply(-3000, ex.Message);
                    }
                default:
                    return Reply(-1, "command " + command + " is refused: the stand-in runtime grants no sign-in or licence");
            }
        }

        static string DeviceKey()
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        static string Get(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 5000;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        static void ServeApi(HttpListener listener)
        {
            while (true)
            {
                var context = listener.GetContext();
                string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string body = null;
                if (parts.Length == 2 && parts[0] == "runtime" && parts[1] == "ping")
                {
                    body = "{}";
                }
                else if (parts.Length == 4 && parts[0] == "runtime" && parts[1] == "applications" && parts[3] == "latest-version")
                {
                    body = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "latest-versions.json")))[parts[2]]?.ToString(Formatting.None);
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "{}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
