/*
 * Checks SDK helpers that work without the runtime. These are Util's text, date and process
 * helpers, DataConverter, the JSON keys and defaults of the command models, DigitalSignature,
 * ShareMemory and SdkLog. The SdkLog test depends on a flag file: it creates the file under the
 * common application data folder, deletes it again, and then reads the day's log from the user's
 * documents folder.
 */
using BrabeVio;
using bridavex;
using bridavex.Command.Model;
using Newtonsoft.Json;
using Pribedex;
using CommandStatus = bridavex.CommandStatus;
using System;
using System.IO;
using Xunit;

namespace PribedexSdk.Tests
{
    public class RulesTests
    {
        [Fact]
        public void StrToDateTimeReadsYearToMinuteElseMinValue()
        {
            // Only twelve digits are read, as year, month, day, hour and minute with seconds at
            // zero; empty text or text with dashes gives DateTime.MinValue.
            Assert.Equal(new DateTime(2026, 12, 18, 15, 30, 0), Util.StrToDateTime("202612181530"));
            Assert.Equal(DateTime.MinValue, Util.StrToDateTime(""));
            Assert.Equal(DateTime.MinValue, Util.StrToDateTime("2026-12-18"));
        }

        [Fact]
        public void StrToIntFallsBackToTheDefault()
        {
            Assert.Equal(12, Util.StrToInt("12", -1));
            // Empty text and non-numeric text both give the default that was passed in.
            Assert.Equal(-1, Util.StrToInt("", -1));
            Assert.Equal(-1, Util.StrToInt("x", -1));
        }

        [Fact]
        public void ToDateStringGivesMidnightAtPlusNine()
        {
            // The time of day is dropped, so 17:05 gives midnight of the same day, written with a
            // +09:00 offset.
            Assert.Equal("2026-03-04T00:00:00+09:00", Util.ToDateString(new DateTime(2026, 3, 4, 17, 5, 0)));
        }

        [Fact]
        public void StartProcessQuotesArgumentsAndReturnsTheExitCode()
        {
            // "exit 3" stays one argument only when it is quoted.
            Assert.Equal(3, Util.StartProcess("/bin/sh", new[] { "-c", "exit 3" }, true));
            // The single-string form is passed through as given, so the quotes written here are
            // what keep "exit 4" as one argument.
            Assert.Equal(4, Util.StartProcess("/bin/sh", "-c \"exit 4\"", true));
            // With the last flag false, the result is 0 instead of the script's exit code 4.
            Assert.Equal(0, Util.StartProcess("/bin/sh", "-c \"exit 4\"", false));
            // A file that cannot be started also gives 0, so 0 alone does not show that the
            // process ran.
            Assert.Equal(0, Util.StartProcess("/no/such/file", "", true));
        }

        [Fact]
        public void DataConverterInvertsUtf16BytesUnderBase64()
        {
            // "A" is the UTF-16 little-endian bytes 41 00; inverting each bit gives BE FF, which
            // is then Base64-encoded.
            Assert.Equal(Convert.ToBase64String(new byte[] { 0xBE, 0xFF }), DataConverter.Encrypt("A"));
            // The round trip must keep non-ASCII text and quotes unchanged.
            Assert.Equal("ライセンス \"x\"", DataConverter.Decrypt(DataConverter.Encrypt("ライセンス \"x\"")));
        }

        [Fact]
        public void ModelJsonUsesTheRuntimeKeysAndFailureDefaults()
        {
            string request = JsonConvert.SerializeObject(new CommandRequestPing { ServerUrl = "u" });
            // 200 is the same command number the runtime treats as Ping.
            Assert.Contains("\"command\":200", request);
            Assert.Contains("\"serverUrl\":\"u\"", request);

            var empty = JsonConvert.DeserializeObject<CommandResponseAuthorization>("{}");
            Assert.Equal(CommandStatus.Failed, empty.Status);
            // An empty object gives status Failed and an empty Licenses list rather than null, so
            // Licenses can be used without a null check.
            Assert.Empty(empty.Session.Licenses);

            var read = JsonConvert.DeserializeObject<CommandResponseAuthorization>(
                "{\"status\":0,\"licenseIndex\":1,\"session\":{\"user\":{\"email\":\"a@b.c\"},\"licenses\":[{},{\"licenseToken\":\"T\",\"licenseTokenType\":\"borrow\"}]}}");
            Assert.Equal(CommandStatus.Succeed, read.Status);
            Assert.Equal("a@b.c", read.Session.User.Email);
            Assert.Equal(TokenType.Borrow, read.Session.Licenses[read.LicenseIndex].LicenseTokenType);
            Assert.Equal(TokenType.None, read.Session.Licenses[0].LicenseTokenType);
        }

        [Fact]
        public void DigitalSignatureRefusesMissingAndUnsignedFiles()
        {
            Assert.False(DigitalSignature.Verify("/no/such/file.exe"));
            // The test assembly is unsigned, so it must be refused just like a missing file.
            Assert.False(DigitalSignature.Verify(typeof(RulesTests).Assembly.Location));
        }

        [Fact]
        public void ShareMemoryReadsBackOnlyTheLastWrittenText()
        {
            // A fresh GUID gives a name that no other shared memory block uses; Release in the
            // finally block frees it even if the assertion fails.
            string name = Guid.NewGuid().ToString();
            ShareMemory.Create(name);
            try
            {
                ShareMemory.WriteString(name, "a longer text");
                // After the longer text, writing "short" must not leave the tail "ger text" behind
                // when the text is read back.
                ShareMemory.WriteString(name, "short");
                Assert.Equal("short", ShareMemory.ReadString(name));
            }
            finally
            {
                ShareMemory.Release(name);
            }
        }

        [Fact]
        public void SdkLogWritesTheDayFileAndInfoOnlyWithTheFlag()
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PribedexSDK", "Log",
                "pribedex-sdk" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Info lines are expected only while this flag file exists.
            string flag = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PribedexRuntime2", "Agent", "WriteInfoLog");
            string id = Guid.NewGuid().ToString("N");

            SdkLog.WriteError("error {0}", id);
            // Write gets text containing braces but no format arguments, and the expected line
            // keeps {id} literally.
            SdkLog.Write("brace {id} " + id);
            SdkLog.WriteInfo("info-off " + id);
            Directory.CreateDirectory(Path.GetDirectoryName(flag));
            File.WriteAllText(flag, "");
            try
            {
                SdkLog.WriteInfo("info-on " + id);
            }
            finally
            {
                // The flag is deleted in the finally block, so info logging is off again for
                // anything that runs afterwards.
                File.Delete(flag);
            }

            string text = File.ReadAllText(log);
            // The expected prefixes are "E" for errors, nothing for Write and "I" for info, each
            // placed before "[Pribedex SDK]".
            Assert.Contains("E[Pribedex SDK]error " + id, text);
            Assert.Contains("[Pribedex SDK]brace {id} " + id, text);
            Assert.Contains("I[Pribedex SDK]info-on " + id, text);
            Assert.DoesNotContain("info-off " + id, text);
        }
    }
}
