using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ライセンスモデルクラス
    /// </summary>
    internal class PribedexLicense
    {
        /// <summary>
        /// 紐付いているアプリケーションリスト
        /// </summary>
        [JsonProperty("applications")]
        internal List<PribedexApplication> Applications { get; set; } = new List<PribedexApplication>();

        /// <summary>
        /// トライアルライセンスかどうか
        /// </summary>
        [JsonProperty("isTrial")]
        internal bool IsTrial { get; set; }

        /// <summary>
        /// 認証済みかどうか
        /// </summary>
        [JsonProperty("isAuthorized")]
        internal bool IsAuthorized { get; set; }

        /// <summary>
        /// 自動アタッチかどうか
        /// </summary>
        [JsonProperty("isAutoAttach")]
        internal bool IsAutoAttach { get; set; }

        /// <summary>
        /// ライセンストークン
        /// </summary>
        [JsonProperty("licenseToken")]
        internal string LicenseToken { get; set; } = string.Empty;

        /// <summary>
        /// ライセンスID
        /// </summary>
        [JsonProperty("licenseId")]
        internal string LicenseId { get; set; } = string.Empty;

        /// <summary>
        /// アプリケーションセットID
        /// </summary>
        [JsonProperty("applicationSetId")]
        internal string ApplicationSetId { get; set; } = string.Empty;

        /// <summary>
        /// ライセンス名
        /// </summary>
        [JsonProperty("licenseName")]
        internal string LicenseName { get; set; } = string.Empty;

        /// <summary>
        /// トークンタイプ
        /// </summary>
        [JsonProperty("licenseTokenType")]
        public string LicenseTokenType { get; set; } = TokenType.None;

        /// <summary>
        /// ライセンス開始日時
        /// </summary>
        [JsonProperty("licenseStartAt")]
        internal DateTime LicenseStartAt { get; set; } = DateTime.Now;

        /// <summary>
        /// ライセンス終了日時
        /// </summary>
        [JsonProperty("licenseEndAt")]
        internal DateTime LicenseEndAt { get; set; } = DateTime.Now;

        /// <summary>
        /// 借りる終了日時
        /// </summary>
        [JsonProperty("borrowEndAt")]
        internal DateTime BorrowEndAt { get; set; } = DateTime.Now;

        /// <summary>
        /// トークン発行日時
        /// </summary>
        [JsonProperty("tokenStartAt")]
        internal DateTime TokenStartAt { get; set; } = DateTime.Now;

        /// <summary>
        /// トークン終了日時
        /// </summary>
        [JsonProperty("tokenEndAt", NullValueHandling = NullValueHandling.Ignore)]
        internal DateTime? TokenEndAt { get; set; }

        /// <summary>
        /// 永続ライセンスID
        /// </summary>
        [JsonProperty("perpetualLicenseId")]
        public string PerpetualLicenseId { get; set; } = string.Empty;
    }
}
