/*
 * Starts and stops the runtime by running the scripts in the stubs folder with bash. One instance
 * is shared through the "runtime" collection, so every test class in that collection uses the same
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PribedexSdk.Tests
{
    /// <summary>
    /// Starts the stand-in runtime (stubs/start-runtime.sh) for the tests and stops it after them.
    /// </summary>
    public sealed class StandInRuntime : IDisposable
    {
        /// <summary>
        /// Port 50780 matches the runtime's default web API port.
        /// </summary>
        public const string ServerUrl = "http://127.0.0.1:50780";
        /// <summary>
        /// Loopback port 9 is expected to have no listener.
        /// </summary>
        public const string UnreachableUrl = "http://127.0.0.1:9";

        static readonly string Root = FindRoot();

        public StandInRuntime()
        {
            Start();
        }

        public void Start()
        {
            // A non-zero exit from the start script fails the test that triggered the start.
            Assert.Equal(0, Run("start-runtime.sh"));
        }

        public void Dispose()
        {
            // The stop script's exit code is ignored, and Start can be called again afterwards.
            Run("stop-runtime.sh");
        }

        static int Run(string script)
        {
            var process = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "stubs", script)) { UseShellExecute = false });
            process.WaitForExit();
            return process.ExitCode;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The search walks up from the test binary's folder. If no folder holds Security.sln,
            // Parent eventually becomes null and the loop throws NullReferenceException.
            while (!File.Exists(Path.Combine(dir.FullName, "Security.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }

    [CollectionDefinition("runtime")]
    public class RuntimeCollection : ICollectionFixture<StandInRuntime>
    {
    }
}
