using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// Reauthorizationコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestReauthorization : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.Reauthorization;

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

        /// <summary>
        /// 終了時に自動ログアウトするかどうか
        /// </summary>
        [JsonProperty("autoLogoutOnExit")]
        internal bool AutoLogoutOnExit { get; set; }

        /// <summary>
        /// プロセス名
        /// </summary>
        [JsonProperty("processName")]
        internal string ProcessName { get; set; }

        /// <summary>
        /// デバイスキー
        /// </summary>
        [JsonProperty("deviceKey")]
        internal string DeviceKey { get; set; }
    }
}
