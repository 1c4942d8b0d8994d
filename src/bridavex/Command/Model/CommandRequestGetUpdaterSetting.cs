using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetUpdaterSettingコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetUpdaterSetting : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetUpdaterSetting;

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

        /// <summary>
        /// バージョン
        /// </summary>
        [JsonProperty("version")]
        internal string Version { get; set; }

        /// <summary>
        /// 確認かどうか
        /// </summary>
        [JsonProperty("isConfirm")]
        internal bool IsConfirm { get; set; }
    }
}
