namespace SecurOs
{
    /// <summary>
    /// Код команды, передаваемой на регистратор
    /// </summary>
    public static class DvrActionCode
    {
        /// <summary>
        /// Command code sent to a server.
        /// </summary>
        public const int UserAction = 89;
    }
}
