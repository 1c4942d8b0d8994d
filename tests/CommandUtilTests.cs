/*
 * Calls CommandUtil directly against the runtime that the "runtime" collection fixture starts, and
 * checks the CommandStatus each runtime reply is read into. The tests cover the scan result and
 * version compatibility, a refused authentication, ping and latest-version lookups, and the
 * signature check. They share one runtime process with PribedexCommandTests through the
 * collection, so xUnit runs them one after another.
 */
using bridavex;
using bridavex.Command;
using System;
using Xunit;

namespace PribedexSdk.Tests
{
    /// <summary>
    /// The rules behind the gate, through CommandUtil against the stand-in runtime.
    /// </summary>
    [Collection("runtime")]
    public class CommandUtilTests
    {
        const string Url = StandInRuntime.ServerUrl;

        [Fact]
        public void ScanRuntimeReadsTheRuntimeStateAndCompatibility()
        {
            var scan = CommandUtil.ScanRuntime("user", new Version(1, 0, 0));
            Assert.Equal(CommandStatus.Succeed, scan.Status);
            Assert.Equal("3.0.0", scan.Version);
            Assert.True(scan.IsActiveAgent);
            Assert.NotEqual("", scan.DeviceKey);

            // Required version 9.0.0 is above the runtime's 3.0.0, so the runtime replies -2003,
            // which is expected back as PribedexCompatibilityError.
            Assert.Equal(CommandStatus.PribedexCompatibilityError, CommandUtil.ScanRuntime("user", new Version(9, 0, 0)).Status);
            // A two-part version can't be sent: nothing goes out and the default response comes back.
            var unsent = CommandUtil.ScanRuntime("user", new Version(3, 2));
            Assert.Equal(CommandStatus.Failed, unsent.Status);
            Assert.Equal("", unsent.DeviceKey);
        }

        [Fact]
        public void RefusedLicenceRequestIsReadIntoItsResponse()
        {
            // The runtime answers any authentication command with -1 and a message containing
            // "refused". The SDK is expected to keep that message and leave the session token
            // empty.
            var auth = CommandUtil.Authentication("a@b.c", "pw", Url, "device");
            Assert.Equal(CommandStatus.Failed, auth.Status);
            Assert.Contains("refused", auth.Message);
            Assert.Equal("", auth.Session.AccessToken);
        }

        [Fact]
        public void PingAndLatestVersionGoThroughTheRuntime()
        {
            Assert.Equal(CommandStatus.Succeed, CommandUtil.Ping(Url).Status);
            // Nothing answers on loopback port 9, so the runtime's own HTTP request fails and it
            // replies -3000, which is read as NetworkError.
            Assert.Equal(CommandStatus.NetworkError, CommandUtil.Ping(StandInRuntime.UnreachableUrl).Status);
            var latest = CommandUtil.GetLatestVersion("1", Url);
            Assert.Equal(CommandStatus.Succeed, latest.Status);
            // Application 999 has no record in the runtime's latest-versions.json. Its web API
            // therefore returns 404, the pipe handler replies -5004, and this is read as
            // ApplicationNotFound.
            Assert.Equal("1.2.0", latest.LatestVersion);
            Assert.Equal(CommandStatus.ApplicationNotFound, CommandUtil.GetLatestVersion("999", Url).Status);
        }

        [Fact]
        public void CheckSignatureRefusesTheUnsignedRuntime()
        {
            // The runtime executable carries no valid signature, so no other status is expected.
            Assert.Equal(CommandStatus.PribedexSignatureError, CommandUtil.CheckSignature());
        }
    }
}
