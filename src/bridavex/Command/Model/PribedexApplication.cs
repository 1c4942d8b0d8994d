using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// アプリケーションモデルクラス
    /// </summary>
    internal class PribedexApplication
    {
        /// <summary>
        /// 終了時に自動ログアウトするかどうか
        /// </summary>
        [JsonProperty("autoLogoutOnExit")]
        internal bool AutoLogoutOnExit { get; set; }

        /// <summary>
        /// 利用中かどうか
        /// </summary>
        [JsonProperty("isUsing")]
        internal bool IsUsing { get; set; }

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; } = string.Empty;

        /// <summary>
        /// アプリケーション名
        /// </summary>
        [JsonProperty("applicationName")]
        internal string ApplicationName { get; set; } = string.Empty;

        /// <summary>
        /// グレード
        /// </summary>
        [JsonProperty("grade")]
        internal string Grade { get; set; } = string.Empty;

        /// <summary>
        /// 開発キー
        /// </summary>
        [JsonProperty("developerKey")]
        internal string DeveloperKey { get; set; } = string.Empty;

        /// <summary>
        /// プロセス名
        /// </summary>
        [JsonProperty("processName")]
        internal string ProcessName { get; set; } = string.Empty;

        /// <summary>
        /// 利用開始日時
        /// </summary>
        [JsonProperty("usageStartAt")]
        internal DateTime UsageStartAt { get; set; } = DateTime.Now;

        /// <summary>
        /// 利用終了日時
        /// </summary>
        [JsonProperty("usageEndAt", NullValueHandling = NullValueHandling.Ignore)]
        internal DateTime? UsageEndAt { get; set; }
    }
}
