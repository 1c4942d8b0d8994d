using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// AuthNAndAuthZコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestAuthNAndAuthZ : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.AuthNAndAuthZ;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }

        /// <summary>
        /// メールアドレス
        /// </summary>
        [JsonProperty("email")]
        internal string Email { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
        [JsonProperty("password")]
        internal string Password { get; set; }

        /// <summary>
        /// 開発キー
        /// </summary>
        [JsonProperty("developerKey")]
        internal string DeveloperKey { get; set; }

        /// <summary>
        /// ライセンスタイプ
        /// </summary>
        [JsonProperty("licenseType")]
        internal string LicenseType { get; set; }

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
