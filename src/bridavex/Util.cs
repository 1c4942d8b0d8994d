/*
 * Small helpers for a GUID string, starting a program, turning strings into dates or numbers, and
 * turning dates into text. The array form of StartProcess quotes and escapes each argument, joins
 * them into one command line and passes it to the string form.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace bridavex
{
    internal static class Util
    {
        public static string GetGUID()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static int StartProcess(string path, string[] args, bool waitForExit = false)
        {
            var sb = "";
            for (int i = 0; i < args.Length; i++)
                sb += "\"" + EscapeArgument(args[i]) + "\" ";
            return StartProcess(path, sb, waitForExit);
        }

        /// <summary>
        /// Starts path with args as one command line, passed as given.
        /// </summary>
        public static int StartProcess(string path, string args, bool waitForExit)
        {
            int ExitCode = 0;
            // A missing file starts nothing. The result is 0 in every case except a started
            // process that is waited for, which gives the real exit code.
            if (File.Exists(path))
            {
                var psi = new ProcessStartInfo()
                {
                    FileName = path,
                    CreateNoWindow = false,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    UseShellExecute = false,
                    Arguments = args
                };
                if (waitForExit)
                {
                    using Process p = Process.Start(psi);
                    p.WaitForExit();
                    ExitCode = p.ExitCode;
                }
                else
                    Process.Start(psi)?.Dispose();
            }
            return ExitCode;
        }

        static string EscapeArgument(string arg)
        {
            if (string.IsNullOrEmpty(arg))
                return arg;
            // Backslashes before a quote are doubled and the quote is escaped, so a\"b becomes
            // a\\\"b. Trailing backslashes are doubled because a closing quote follows, so C:\dir\
            // becomes C:\dir\\.
            arg = Regex.Replace(arg, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(arg, @"(\\+)$", @"$1$1");
        }

        /// <summary>
        /// Reads a date in the form yyyyMMddHHmm (local time); other text gives DateTime.MinValue.
        /// </summary>
        public static DateTime StrToDateTime(string str)
        {
            DateTime.TryParseExact(str, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime date);
            return date;
        }

        public static int StrToInt(string str, int defaultValue)
        {
            return int.TryParse(str, out int value) ? value : defaultValue;
        }

        public static string ToDateString(DateTime date)
        {
            var year = date.Year.ToString("0000");
            var month = date.Month.ToString("00");
            var day = date.Day.ToString("00");
            // The time of day is dropped and a fixed +09:00 offset is written, whatever the date's
            // kind; year 987 is padded to 0987.
            return year + "-" + month + "-" + day + "T00:00:00+09:00";
        }
    }
}
