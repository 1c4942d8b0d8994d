namespace bridavex.Command.Model
{
    using Newtonsoft.Json;

    /// <summary>
    /// コマンドレスポンスベースクラス
    /// </summary>
    internal class CommandResponseBase
    {
        /// <summary>
        /// 状態
        /// </summary>
        [JsonProperty("status")]
        internal CommandStatus Status { get; set; } = CommandStatus.Failed;

        /// <summary>
        /// メッセージ
        /// </summary>
        [JsonProperty("message")]
        internal string Message { get; set; } = string.Empty;
    }
}
