using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ImportTrialFileコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestImportTrialFile : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ImportTrialFile;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }

        /// <summary>
        /// ダウンロードキー
        /// </summary>
        [JsonProperty("temporaryKey")]
        internal string TemporaryKey { get; set; }

        /// <summary>
        /// ファイル内容
        /// </summary>
        [JsonProperty("content")]
        internal string Content { get; set; } = string.Empty;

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
