using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionBySessionIdコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessionBySessionId : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessionBySessionId;

        /// <summary>
        /// セッションID
        /// </summary>
        [JsonProperty("sessionId")]
        internal string SessionId { get; set; }
    }
}
