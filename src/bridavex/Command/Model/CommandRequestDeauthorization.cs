using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// Deauthorizationコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestDeauthorization : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.Deauthorization;

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; }
    }
}
