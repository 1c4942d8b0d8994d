using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// GetAuthNFormSettingコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestGetAuthNFormSetting : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.GetAuthNFormSetting;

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
