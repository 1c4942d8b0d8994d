using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ExportSeedFileコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestExportSeedFile : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ExportSeedFile;

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; }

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
        /// デバイスキー
        /// </summary>
        [JsonProperty("deviceKey")]
        internal string DeviceKey { get; set; }

        /// <summary>
        /// カスタム情報
        /// </summary>
        [JsonProperty("metadata")]
        internal List<Metadata> Metadata { get; set; } = new List<Metadata>();

        /// <summary>
        /// トークン終了日時
        /// </summary>
        [JsonProperty("tokenEndAt")]
        internal DateTime TokenEndAt { get; set; }
    }
}
