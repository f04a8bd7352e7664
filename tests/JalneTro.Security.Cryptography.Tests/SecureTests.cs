using System.Security.Cryptography;
using JalneTro.Security.Cryptography;
using Xunit;

namespace JalneTro.Security.Cryptography.Tests
{
    public class SecureTests
    {
        private static PinnedArray NewKey() => new PinnedArray(Secure.GetStrongRandom(32));

        [Fact]
        public void SecretStringRoundTripsThroughCryptoSyntax()
        {
            using (var key = NewKey())
            {
                var encrypted = Secure.EncryptSecretString(key, "Server=db;Password=geheim");

                Assert.True(Secure.IsCryptoSyntax(encrypted.Value));
                Assert.DoesNotContain("geheim", encrypted.Value);
                Assert.Equal("Server=db;Password=geheim", Secure.DecryptSecretString(key, encrypted));
            }
        }

        [Fact]
        public void PlainTextPassesThroughDecrypt()
        {
            using (var key = NewKey())
                Assert.Equal("plain value", Secure.DecryptSecretString(key, "plain value"));
        }

        [Fact]
        public void DecryptWithWrongKeyFails()
        {
            using (var key = NewKey())
            using (var otherKey = NewKey())
            {
                var encrypted = Secure.EncryptSecretString(key, "secret");
                // A wrong key mostly breaks the padding; one time in 256 the padding still reads as valid.
                string decrypted = null;
                var ex = Record.Exception(() => decrypted = Secure.DecryptSecretString(otherKey, encrypted));
                if (ex == null)
                    Assert.NotEqual("secret", decrypted);
                else
                    Assert.Equal("Invalid key?", Assert.IsType<CryptographicException>(ex).Message);
            }
        }

        [Fact]
        public void ProtectedStringIsUnprotectedForTheSameUser()
        {
            var protectedValue = Secure.ProtectString("per user", DataProtectionScope.CurrentUser);

            Assert.NotEqual("per user", protectedValue);
            Assert.Equal("per user", Secure.UnprotectString(protectedValue, DataProtectionScope.CurrentUser));
        }

        [Fact]
        public void KeyContainerKeepsANamedKeyThatDecryptsItsSecrets()
        {
            var raw = Secure.GetStrongRandom(32);
            EncryptedString encrypted;
            using (var key = new PinnedArray((byte[])raw.Clone()))
                encrypted = Secure.EncryptSecretString(key, "from container");

            KeyContainer.FromUnprotected("TestSymmetricKey", raw);

            Assert.True(KeyContainer.Exists("TestSymmetricKey"));
            using (var key = KeyContainer.Get("TestSymmetricKey").GetUnprotected())
                Assert.Equal("from container", Secure.DecryptSecretString(key, encrypted));
        }

        [Fact]
        public void DisposingTheUnprotectedKeyLeavesTheContainerUsable()
        {
            var container = KeyContainer.UnprotectedKeyContainer("TestUnprotected", new byte[] { 1, 2, 3 }, trackInstance: false);

            container.GetUnprotected().Dispose();

            using (var again = container.GetUnprotected())
                Assert.Equal(new byte[] { 1, 2, 3 }, again.Array);
        }
    }
}
