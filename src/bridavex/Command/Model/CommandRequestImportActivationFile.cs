using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ImportActivationFileコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestImportActivationFile : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ImportActivationFile;

        /// <summary>
        /// ダウンロードキー
        /// </summary>
        [JsonProperty("temporaryKey")]
        internal string TemporaryKey { get; set; }

        /// <summary>
        /// ファイル内容
        /// </summary>
        [JsonProperty("content")]
        internal string Content { get; set; }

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
