namespace JalneTro.Core.Repository.Cache
{
    /// <summary>
    /// WellKnownCacheKeys is a static instance encapsulating well known cache keys and values.
    /// </summary>
    public static class WellKnownCacheKeys
    {
        public const string Datasource = "Datasource";

        public const string ServiceUrl = "ServiceUrl";

        public const string IdentityServerLoginInfo = "IdentityServerLoginInfo";

        /// <summary>
        /// The stored key text differs from the constant name. Changing the text would stop
        /// existing cache entries from being found.
        /// </summary>
        public const string ProtectedCacheEncryptionKey = "CacheEncryptionKey";

        public const string CacheEncryptionKeyHash = "CacheEncryptionKeyHash";

        public const string ResetDueToEncrpytionErrorsMarker = "EncrpytionErrorsMarker";
    }
}
