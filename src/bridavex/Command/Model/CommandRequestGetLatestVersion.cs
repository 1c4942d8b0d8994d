using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetLatestVersionコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetLatestVersion : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetLatestVersion;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; }
    }
}
