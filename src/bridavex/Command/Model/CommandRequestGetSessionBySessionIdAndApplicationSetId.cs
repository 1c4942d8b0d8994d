using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionBySessionIdAndApplicationSetIdコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessionBySessionIdAndApplicationSetId : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessionBySessionIdAndApplicationSetId;

        /// <summary>
        /// セッションID
        /// </summary>
        [JsonProperty("sessionId")]
        internal string SessionId { get; set; }

        /// <summary>
        /// アプリケーションセットID
        /// </summary>
        [JsonProperty("applicationSetId")]
        internal string ApplicationSetId { get; set; }
    }
}
