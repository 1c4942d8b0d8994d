using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionByTemporaryKeyAndApplicationIdコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessionByTemporaryKeyAndApplicationId : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessionByTemporaryKeyAndApplicationId;

        /// <summary>
        /// ダウンロードキー
        /// </summary>
        [JsonProperty("temporaryKey")]
        internal string TemporaryKey { get; set; }

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; }
    }
}
