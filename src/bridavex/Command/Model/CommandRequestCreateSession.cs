using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// CreateSessionコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestCreateSession : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.CreateSession;

        /// <summary>
        /// アクセストークン
        /// </summary>
        [JsonProperty("accessToken")]
        internal string AccessToken { get; set; }

        /// <summary>
        /// ダウンロードキー
        /// </summary>
        [JsonProperty("temporaryKey")]
        internal string TemporaryKey { get; set; } = string.Empty;

        /// <summary>
        /// 期限日時までの秒数
        /// </summary>
        [JsonProperty("expiresIn")]
        internal int ExpiresIn { get; set; }

        /// <summary>
        /// 期限日時
        /// </summary>
        [JsonProperty("expiredAt")]
        internal DateTime ExpiredAt { get; set; }

        /// <summary>
        /// リフレッシュトークン
        /// </summary>
        [JsonProperty("refreshToken")]
        internal string RefreshToken { get; set; }

        /// <summary>
        /// 認証サーバのURL
        /// </summary>
        [JsonProperty("serverUrl")]
        internal string ServerUrl { get; set; }

        /// <summary>
        /// デバイスキー
        /// </summary>
        [JsonProperty("deviceKey")]
        internal string DeviceKey { get; set; }
    }
}
