using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionByServerUrlコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessionByServerUrl : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessionByServerUrl;

        /// <summary>
        /// サーバURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }
    }
}
