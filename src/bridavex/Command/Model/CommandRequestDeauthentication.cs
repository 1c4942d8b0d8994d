using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// Deauthenticationコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestDeauthentication : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.Deauthentication;

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }
    }
}
