using Newtonsoft.Json;
using System;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ValidateInputコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestValidateInput : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ValidateInput;

        /// <summary>
        /// 開発キー
        /// </summary>
        [JsonProperty("developerKey")]
        internal string DeveloperKey { get; set; } = string.Empty;

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; } = string.Empty;

        /// <summary>
        /// メールアドレス
        /// </summary>
        [JsonProperty("email")]
        internal string Email { get; set; } = string.Empty;

        /// <summary>
        /// パスワード
        /// </summary>
        [JsonProperty("password")]
        internal string Password { get; set; } = string.Empty;

        /// <summary>
        /// プロセス名
        /// </summary>
        [JsonProperty("processName")]
        internal string ProcessName { get; set; } = string.Empty;

        /// <summary>
        /// 期限付きで借りる際の終了日時
        /// </summary>
        [JsonProperty("borrowTermDate")]
        internal string BorrowTermDate { get; set; } = string.Empty;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; } = string.Empty;

        /// <summary>
        /// 開発キーが使用可能かどうか
        /// </summary>
        [JsonProperty("hasDeveloperKey")]
        internal bool HasDeveloperKey { get; set; }

        /// <summary>
        /// アプリケーションが使用可能かどうか
        /// </summary>
        [JsonProperty("hasApplicationId")]
        internal bool HasApplicationId { get; set; }

        /// <summary>
        /// メールアドレスが使用可能かどうか
        /// </summary>
        [JsonProperty("hasEmail")]
        internal bool HasEmail { get; set; }

        /// <summary>
        /// パスワードが使用可能かどうか
        /// </summary>
        [JsonProperty("hasPassword")]
        internal bool HasPassword { get; set; }

        /// <summary>
        /// プロセス名が使用可能かどうか
        /// </summary>
        [JsonProperty("hasProcessName")]
        internal bool HasProcessName { get; set; }

        /// <summary>
        /// 期限付きで借りる際の終了日時が使用可能かどうか
        /// </summary>
        [JsonProperty("hasBorrowTermDate")]
        internal bool HasBorrowTermDate { get; set; }

        /// <summary>
        /// 認証サーバのURLが使用可能かどうか
        /// </summary>
        [JsonProperty("hasServerUrl")]
        internal bool HasServerUrl { get; set; }
    }
}
