using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ExportDeactivationFileコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestExportDeactivationFile : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ExportDeactivationFile;

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; }

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; }
    }
}
