namespace bridavex
{
    /// <summary>
    /// Result of an authentication call. Status starts as Failed and the token as empty.
    /// </summary>
    public class AuthenticationResult
    {
        public CommandStatus Status { get; set; } = CommandStatus.Failed;

        public string AccessToken { get; set; } = string.Empty;

        /// <summary>
        /// Lifetime of the access token in seconds (the session's expiresIn).
        /// </summary>
        public int AccessTokenExpired { get; set; }
    }
}
