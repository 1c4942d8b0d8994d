using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetAuthNAndAuthZFormSettingコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetAuthNAndAuthZFormSetting : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetAuthNAndAuthZFormSetting;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }

        /// <summary>
        /// 認証系APIのURL
        /// </summary>
        [JsonProperty("authenticationUrl")]
        internal string AuthenticationUrl { get; set; }

        /// <summary>
        /// Firebase接続情報
        /// </summary>
        [JsonProperty("firebaseApiKey")]
        internal string FirebaseApiKey { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        [JsonProperty("title")]
        internal string Title { get; set; }

        /// <summary>
        /// 著作権
        /// </summary>
        [JsonProperty("copyright")]
        internal string Copyright { get; set; } = string.Empty;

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
        /// トライアルファイルパス
        /// </summary>
        [JsonProperty("trialFilePath")]
        internal string TrialFilePath { get; set; }

        /// <summary>
        /// デバイスキー
        /// </summary>
        [JsonProperty("deviceKey")]
        internal string DeviceKey { get; set; }

        /// <summary>
        /// 認証フォーム起動フラグ(旧スタイル)、falseで新スタイルで認証フォーム起動
        /// </summary>
        [JsonProperty("oldStyle")]
        internal bool OldStyle { get; set; }
    }
}
