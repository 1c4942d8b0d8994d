using System.Collections.Generic;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ユーザモデルクラス
    /// </summary>
    internal class PribedexUser
    {
        /// <summary>
        /// ユーザID
        /// </summary>
        [JsonProperty("userId")]
        internal string UserId { get; set; } = string.Empty;

        /// <summary>
        /// Firebase認証済みユーザID
        /// </summary>
        [JsonProperty("firebaseUserId")]
        internal string FirebaseUserId { get; set; } = string.Empty;

        /// <summary>
        /// ユーザ名
        /// </summary>
        [JsonProperty("userName")]
        internal string UserName { get; set; } = string.Empty;

        /// <summary>
        /// メールアドレス
        /// </summary>
        [JsonProperty("email")]
        internal string Email { get; set; } = string.Empty;

        /// <summary>
        /// ライセンスチームID
        /// </summary>
        [JsonProperty("licenseTeamId")]
        internal string LicenseTeamId { get; set; } = string.Empty;

        /// <summary>
        /// ライセンスチーム名
        /// </summary>
        [JsonProperty("licenseTeamName")]
        internal string LicenseTeamName { get; set; } = string.Empty;

        /// <summary>
        /// カスタム情報
        /// </summary>
        [JsonProperty("metadata")]
        internal List<Metadata> Metadata { get; set; } = new List<Metadata>();
    }
}
