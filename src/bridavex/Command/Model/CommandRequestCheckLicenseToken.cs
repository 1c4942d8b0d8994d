using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// CheckLicenseTokenコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestCheckLicenseToken : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.CheckLicenseToken;

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; }
    }
}
