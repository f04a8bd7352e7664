namespace JalneTro.Security.Cryptography
{
    /// <summary>
    /// Holds either plain text or wrapped ciphertext. Decryption returns plain text unchanged.
    /// </summary>
    public class EncryptedString
    {
        public EncryptedString(string value)
        {
            Value = value;
        }

        public EncryptedString()
        {
        }

        /// <summary>
        /// Not Value may look like "{c[...]}" 
        /// </summary>
        public string Value { get; set; }
    }
}
