namespace bridavex
{
    /// <summary>
    /// The user signed in to a server, as returned by GetAuthenticatedUser.
    /// </summary>
    public class User
    {
        public string UserId { get; set; } = string.Empty;

        public string FirebaseUserId { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        public string Email { get; set; } = string.Empty;

        public string ServerUrl { get; set; } = string.Empty;
    }
}
