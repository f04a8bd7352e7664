using JalneTro.Security.Cryptography;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Access to the symmetric encryption key that the client registers at start-up (or after
    /// loading the server settings) under the name "SymmetricEncryptionKey", together with its
    /// "IsAvailable" flag.
    /// </summary>
    public static class KeyContainerEx
    {
        private const string SymmetricKeyName = "SymmetricEncryptionKey";

        private const string IsAvailableKey = "IsAvailable";

        /// <summary>
        /// The registered symmetric key, or null when none has been registered.
        /// </summary>
        public static KeyContainer SymmetricKey => KeyContainer.Exists(SymmetricKeyName) ? KeyContainer.Get(SymmetricKeyName) : null;

        /// <summary>
        /// True when the container exists and was stored with its IsAvailable flag set.
        /// </summary>
        public static bool IsAvailable(KeyContainer keyContainer)
        {
            return keyContainer != null && keyContainer.GetValue<bool>(IsAvailableKey);
        }
    }
}
