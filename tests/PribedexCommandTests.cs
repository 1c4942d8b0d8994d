/*
 * Calls each public PribedexCommand method, its pointer-taking exports and WebApi against the
 * shared runtime fixture. The signature check refuses the runtime executable, so each command is
 * expected to stop there. Depending on the call, that shows up as PribedexSignatureError, false,
 * null, or a result object still holding its Failed defaults. The WebApi tests instead read real
 * records from the fixture's web API and from a small HTTP listener the test starts itself.
 */
using bridavex;
using Pribedex;
using CommandStatus = bridavex.CommandStatus;
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PribedexSdk.Tests
{
    /// <summary>
    /// Every public call runs against the stand-in runtime, whose unsigned PribedexRuntime3.exe
    /// the signature check refuses, so each one ends at that gate.
    /// </summary>
    [Collection("runtime")]
    public class PribedexCommandTests
    {
        const string Url = StandInRuntime.ServerUrl;
        /// <summary>
        /// The status every gated call is expected to give; the export tests compare against its
        /// int value.
        /// </summary>
        const CommandStatus Gate = CommandStatus.PribedexSignatureError;
        /// <summary>
        /// There is one fixture instance for the whole "runtime" collection, so stopping it here
        /// also affects every other test in that collection.
        /// </summary>
        readonly StandInRuntime runtime;

        public PribedexCommandTests(StandInRuntime runtime)
        {
            this.runtime = runtime;
        }

        [Fact]
        public void PingWithoutRuntimeReturnsFalse()
        {
            // Stopping the runtime leaves no pipe server to answer. The finally block starts it
            // again because later tests in the collection need it running.
            runtime.Dispose();
            try
            {
                Assert.False(PribedexCommand.Ping());
            }
            finally
            {
                runtime.Start();
            }
        }

        [Fact]
        public void PingAndStatusCallsStopAtTheSignatureGate()
        {
            // Ping reports the gate as false rather than as a status.
            Assert.False(PribedexCommand.Ping(false, Url));
            Assert.Equal(Gate, PribedexCommand.PingServer(Url));
            Assert.Equal(Gate, PribedexCommand.IsLicenseValid("token"));
        }

        [Fact]
        public void LoginCallsReturnTheGateStatusWithoutToken()
        {
            // Every login variant, including SaveSeedFile with no server URL, must return the gate
            // status and leave Token at its empty default. The borrowTermDate uses the
            // twelve-digit year-to-minute form that Util.StrToDateTime reads.
            CommandResult[] results =
            {
                PribedexCommand.Login("DEV", "1", "a@b.c", "pw", serverUrl: Url),
                PribedexCommand.LoginWithAuthn("DEV", "1", serverUrl: Url),
                PribedexCommand.LoginWithToken("DEV", "1", "access", "refresh", serverUrl: Url),
                PribedexCommand.LoginForm("DEV", "1", serverUrl: Url),
                PribedexCommand.LoginFormWithDareAuth("DEV", "1", serverUrl: Url),
                PribedexCommand.RestoreSession("DEV", "1", serverUrl: Url),
                PribedexCommand.SaveSeedFile("DEV", "1", "a@b.c", "pw", borrowTermDate: "203001011200"),
            };
            foreach (var result in results)
            {
                Assert.Equal(Gate, result.Status);
                Assert.Equal("", result.Token);
            }
        }

        [Fact]
        public void AuthenticationCallsReturnTheGateStatus()
        {
            Assert.Equal(Gate, PribedexCommand.Authentication("a@b.c", "pw", Url).Status);
            Assert.Equal(Gate, PribedexCommand.AuthenticationForm("t", Url).Status);
            Assert.Equal(Gate, PribedexCommand.AuthenticationFormWithDareAuth("t", Url).Status);
            // Deauthentication reports the gate as false, and GetAuthenticatedUser reports it as
            // null.
            Assert.False(PribedexCommand.Deauthentication(Url));
            Assert.Null(PribedexCommand.GetAuthenticatedUser(Url));
        }

        [Fact]
        public void LicenseCallsGiveFailuresBehindTheGate()
        {
            Assert.False(PribedexCommand.Logout("token"));
            Assert.False(PribedexCommand.BorrowLicense("token", DateTime.Now.AddDays(1)));
            Assert.False(PribedexCommand.ReturnLicense("token"));
            Assert.False(PribedexCommand.ImportSession("content", false, "p", "1"));
            Assert.Null(PribedexCommand.ExportSession("DEV", "1"));
            Assert.Null(PribedexCommand.GetApiAccessToken("DEV", "1"));
            Assert.Null(PribedexCommand.GetApiAccessToken(Url));
            Assert.False(PribedexCommand.Trial("content", "1", false, "p", Url));
            // The test assembly is given as the application file whose version is checked.
            Assert.False(PribedexCommand.CheckVersion(1, typeof(PribedexCommandTests).Assembly.Location, Url));

            License license = PribedexCommand.GetLicense("DEV", "1");
            // These are the construction defaults of License and TrialData, which is what a call
            // left unanswered by the runtime returns.
            Assert.Equal(CommandStatus.Failed, license.Status);
            Assert.Equal(-1, license.PerpetualLicenseId);
            Assert.Equal(TrialState.Failed, PribedexCommand.CheckTrial("content", "1").TrialState);
        }

        [Fact]
        public void ExportsConvertArgumentsAndReturnTheSameResult()
        {
            // StringToHGlobalAuto copies each string into unmanaged memory, so the exports receive
            // pointers the way a native caller would pass them.
            IntPtr dev = Marshal.StringToHGlobalAuto("DEV"), app = Marshal.StringToHGlobalAuto("1"),
                user = Marshal.StringToHGlobalAuto("a@b.c"), url = Marshal.StringToHGlobalAuto(Url),
                empty = Marshal.StringToHGlobalAuto("");
            // Out-of-range codes are refused before any call: login type, auto logout, seed flag,
            // license status.
            Assert.Equal(-1050, PribedexCommand.Login(dev, app, user, user, 2, 0, empty, 0, empty, url, 0));
            Assert.Equal(-1060, PribedexCommand.Login(dev, app, user, user, 0, 2, empty, 0, empty, url, 0));
            Assert.Equal(-1080, PribedexCommand.Login(dev, app, user, user, 0, 0, empty, 2, empty, url, 0));
            Assert.Equal(-1110, PribedexCommand.LoginWithAuthn(dev, app, 0, 0, empty, empty, url, 2));
            // With every code in range (login type 1, license status 1), the call gets past the
            // range checks and returns the gate status as an int.
            Assert.Equal((int)Gate, PribedexCommand.Login(dev, app, user, user, 1, 0, empty, 0, empty, url, 1));
            Assert.Equal((int)Gate, PribedexCommand.PingServer(url));
            // PingDx is expected to give 0 at the gate, not the gate code that PingServer returns.
            Assert.Equal(0, PribedexCommand.PingDx(0, url));
            Assert.Equal((int)CommandStatus.Failed, PribedexCommand.GetLicense(dev, app));
            // GetLicensePerpetualLicenseId takes no arguments. The -1 it gives is expected only
            // after the failed GetLicense call just above, so these two calls depend on their
            // order.
            Assert.Equal(-1, PribedexCommand.GetLicensePerpetualLicenseId());
            // The metadata export returns a BSTR and the email export returns a pointer read with
            // PtrToStringAuto; each pointer must be read with the matching Marshal method.
            Assert.Equal("", Marshal.PtrToStringBSTR(PribedexCommand.GetLicenseUserMetadata(user)));
            // The CheckTrial export gives the TrialState as its int value.
            Assert.Equal((int)TrialState.Failed, PribedexCommand.CheckTrial(empty, app));
            Assert.Equal("", Marshal.PtrToStringAuto(PribedexCommand.GetAuthenticatedUserEmail(url)));
        }

        [Fact]
        public void WebApiReadsTheLatestVersionRecord()
        {
            Assert.True(WebApi.Ping(Url));
            ResulttLatestVersion latest = WebApi.GetLatestVersion("1", Url);
            Assert.Equal(ApiStatus.Succeed, latest.Status);
            Assert.Equal("1.2.0", latest.Version);
            // SetupFilePath is read from the same latest-version record as Version.
            Assert.Equal("setup.bat", latest.SetupFilePath);
        }

        [Fact]
        public void WebApiFailsForUnknownAppAndUnreachableServer()
        {
            // Application 999 gets a 404 and port 9 gets no connection, and both come back as
            // ApiStatus.Failed.
            Assert.Equal(ApiStatus.Failed, WebApi.GetLatestVersion("999", Url).Status);
            Assert.False(WebApi.Ping(StandInRuntime.UnreachableUrl));
            Assert.Equal(ApiStatus.Failed, WebApi.GetLatestVersion("1", StandInRuntime.UnreachableUrl).Status);

            // A page that is not the record fails to parse; its connection must still be freed, or
            // with two connections per server the third request waits until it times out.
            const string PageUrl = "http://127.0.0.1:50781";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(PageUrl + "/");
                server.Start();
                // The listener answers on a pool thread until the using block disposes it.
                Task.Run(() =>
                {
                    while (server.IsListening)
                    {
                        HttpListenerContext context = server.GetContext();
                        // Only a path containing "/1/" gets the version record; application 2 gets
                        // a large HTML page that cannot be parsed as the record.
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.Contains("/1/")
                            ? "{\"version\":\"1.2.0\"}" : "<html>" + new string(' ', 100000) + "</html>");
                        // Setting ContentLength64 before writing sends the body with a fixed
                        // length instead of chunked.
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                Assert.Equal(ApiStatus.Failed, WebApi.GetLatestVersion("2", PageUrl).Status);
                Assert.Equal(ApiStatus.Failed, WebApi.GetLatestVersion("2", PageUrl).Status);
                // The first two requests fail on the HTML page. This third request, for
                // application 1, can succeed in time only if both earlier connections were
                // released.
                Assert.Equal(ApiStatus.Succeed, WebApi.GetLatestVersion("1", PageUrl).Status);
            }
        }
    }
}
