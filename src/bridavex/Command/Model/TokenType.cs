namespace bridavex.Command.Model
{
    /// <summary>
    /// ライセンストークンタイプ: the words the runtime uses in licenseTokenType and in the
    /// licenseType of a request.
    /// </summary>
    internal static class TokenType
    {
        internal const string None = "none";

        internal const string Network = "network";

        internal const string Borrow = "borrow";

        internal const string Standalone = "standalone";
    }
}
