using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionByTemporaryKeyコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessionByTemporaryKey : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessionByTemporaryKey;

        /// <summary>
        /// ダウンロードキー
        /// </summary>
        [JsonProperty("temporaryKey")]
        internal string TemporaryKey { get; set; }
    }
}
