using System;
using Newtonsoft.Json;

namespace bridavex.Command.Model
{
    /// <summary>
    /// ValidateTrialFileコマンドリクエストクラス
    /// </summary>
    internal class CommandRequestValidateTrialFile : CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal override CommandType Command { get; set; } = CommandType.ValidateTrialFile;

        /// <summary>
        /// ファイル内容
        /// </summary>
        [JsonProperty("content")]
        internal string Content { get; set; } = string.Empty;

        /// <summary>
        /// アプリケーションID
        /// </summary>
        [JsonProperty("applicationId")]
        internal string ApplicationId { get; set; }
    }
}
