using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// BorrowLicenseコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestBorrowLicense : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.BorrowLicense;

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; }

        /// <summary>
        /// 借りる終了日時
        /// </summary>
        [JsonProperty("borrowEndAt")]
        internal DateTime BorrowEndAt { get; set; }
    }
}
