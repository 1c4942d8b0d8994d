using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// Authenticationコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestAuthentication : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.Authentication;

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
        /// デバイスキー
        /// </summary>
        [JsonProperty("deviceKey")]
        internal string DeviceKey { get; set; }
    }
}
