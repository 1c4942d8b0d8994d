using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ReturnLicenseコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestReturnLicense : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ReturnLicense;

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; }
    }
}
