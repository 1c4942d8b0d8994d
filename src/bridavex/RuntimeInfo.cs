/*
 * Holds process-wide runtime settings: a fixed app id and a minimum required version, plus the
 * latest scan and ping responses, which stay null until set.
 */
using bridavex.Command.Model;
using System;

namespace bridavex
{
    /// <summary>
    /// runtime情報管理
    /// </summary>
    internal static class RuntimeInfo
    {
        internal const string RuntimeAppId = "2";
        internal static Version RequiredRuntimeVersion = new Version("0.0.1");

        internal static CommandResponseScanRuntime ScanResult = null;
        internal static CommandResponsePing PingResult = null;

    }

}
