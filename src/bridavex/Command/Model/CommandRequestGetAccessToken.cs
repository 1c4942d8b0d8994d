using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetAccessTokenコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetAccessToken : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetAccessToken;

        /// <summary>
        /// セッションID
        /// </summary>
        [JsonProperty("sessionId")]
        internal string SessionId { get; set; }
    }
}
