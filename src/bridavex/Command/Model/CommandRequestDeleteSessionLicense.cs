using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// DeleteSessionLicenseコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestDeleteSessionLicense : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.DeleteSessionLicense;

        /// <summary>
        /// セッションID
        /// </summary>
        [JsonProperty("sessionId")]
        internal string SessionId { get; set; }

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; }
    }
}
