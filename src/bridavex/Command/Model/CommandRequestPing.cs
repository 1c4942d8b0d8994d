using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// Pingコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestPing : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.Ping;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }
    }
}
