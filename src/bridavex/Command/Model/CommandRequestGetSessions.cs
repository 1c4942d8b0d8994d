using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionsコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessions : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessions;
    }
}
