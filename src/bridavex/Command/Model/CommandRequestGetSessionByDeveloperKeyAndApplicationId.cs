using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetSessionByDeveloperKeyAndApplicationIdコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetSessionByDeveloperKeyAndApplicationId : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetSessionByDeveloperKeyAndApplicationId;

        /// <summary>
        /// 開発キー
        /// </summary>
        [JsonProperty("developerKey")]
        internal string DeveloperKey { get; set; }

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; }
    }
}
