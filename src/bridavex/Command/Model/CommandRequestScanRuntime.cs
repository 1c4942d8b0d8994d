using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ScanRuntimeコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestScanRuntime : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ScanRuntime;

        /// <summary>
        /// WindowsユーザID
        /// </summary>
        [JsonProperty("winUser")]
        internal string WinUser { get; set; }

        /// <summary>
        /// 要求バージョン
        /// </summary>
        [JsonProperty("requiredVersion")]
        internal string RequiredVersion { get; set; }
    }
}
