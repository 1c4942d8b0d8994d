namespace bridavex
{
    /// <summary>
    /// Result of a login call. Status starts as Failed, so a result returned before the runtime
    /// answered reads as a failure with an empty token and user.
    /// </summary>
    public class CommandResult
    {
        public CommandResult(string devKey, string appId)
        {
            DevKey = devKey;
            AppId = appId;
        }

        public string DevKey { get; }

        public string AppId { get; }

        public CommandStatus Status { get; set; } = CommandStatus.Failed;

        /// <summary>
        /// License token of the authorized license.
        /// </summary>
        public string Token { get; set; } = string.Empty;

        /// <summary>
        /// Email address of the signed-in user.
        /// </summary>
        public string User { get; set; } = string.Empty;

        public string LastErrorMsg { get; set; } = string.Empty;
    }
}
