using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// DeleteSessionコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestDeleteSession : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.DeleteSession;

        /// <summary>
        /// セッションID
        /// </summary>
        [JsonProperty("sessionId")]
        internal string SessionId { get; set; }
    }
}
