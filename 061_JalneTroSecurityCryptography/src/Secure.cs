/*
 * Supplies the byte and string primitives the key container relies on: AES-256-CBC encryption
 * whose output carries its own IV, DPAPI protection whose output carries its own entropy, random
 * bytes and SHA-256. The string helpers wrap AES output as Base64 inside "{c[" and "]}" markers
 * and undo that wrapping, letting unmarked strings pass through unchanged. Each encrypt or protect
 * method has a matching decrypt or unprotect method that splits the same byte layout, so both
 * sides must keep their prefix sizes in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JalneTro.Security.Cryptography
{
    public static class Secure
    {
        private const string CryptoSyntaxStart = "{c[";
        private const string CryptoSyntaxEnd = "]}";

        public static byte[] EncryptSecret(PinnedArray password, byte[] secretToEncrypt)
        {
            using (RijndaelManaged AES = new RijndaelManaged())
            {
                AES.KeySize = 256;
                AES.BlockSize = 128;
                AES.Mode = CipherMode.CBC;
                AES.Padding = PaddingMode.PKCS7;
                AES.GenerateIV();
                // Because Key is assigned after KeySize, the key array's length decides the AES
                // variant; it must be 16, 24 or 32 bytes, or the assignment throws.
                AES.Key = password.Array;

                using (var ms = new MemoryStream())
                {
                    // The output layout is the 16-byte IV followed by the ciphertext; e.g. a
                    // 5-byte secret pads to one block, giving 16 + 16 = 32 bytes.
                    ms.Write(AES.IV, 0, AES.IV.Length);
                    using (var encryptionTransform = AES.CreateEncryptor())
                    {
                        using (var cryptoStream = new CryptoStream(ms, encryptionTransform, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(secretToEncrypt, 0, secretToEncrypt.Length);
                            cryptoStream.FlushFinalBlock();
                        }
                    }
                    return ms.ToArray();
                }
            }
        }

        public static bool CompareByteArrays(byte[] left, byte[] right)
        {
            // Every overlapping index is compared without stopping at the first mismatch, and
            // unequal lengths still give false.
            bool result = left.Length == right.Length;
            for (int i = 0; i < left.Length && i < right.Length; i++)
                result &= left[i] == right[i];
            return result;
        }

        public static byte[] DecryptSecret(PinnedArray password, byte[] secretToDecrypt)
        {
            try
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;
                    AES.Mode = CipherMode.CBC;
                    AES.Padding = PaddingMode.PKCS7;
                    AES.Key = password.Array;
                    using (var ms = new MemoryStream(secretToDecrypt))
                    {
                        // BlockSize 128 / 8 = 16 bytes, matching the IV prefix that EncryptSecret
                        // writes; the rest of the stream is ciphertext.
                        byte[] ivBytes = new byte[AES.BlockSize / 8];
                        var bytesRead = ms.Read(ivBytes, 0, ivBytes.Length); 
                        AES.IV = ivBytes;
                        using (var decryptionTransform = AES.CreateDecryptor())
                        {
                            using (var decryptedStream = new MemoryStream())
                            {
                                using (var cryptoStream = new CryptoStream(decryptedStream, decryptionTransform, CryptoStreamMode.Write))
                                {
                                    ms.CopyTo(cryptoStream);
                                    // Flushing here writes the last block, with its padding
                                    // removed, into decryptedStream before ToArray reads it.
                                    cryptoStream.FlushFinalBlock();
                                    return decryptedStream.ToArray();
                                }
                            }
                        }
                    }
                }
            }
            catch (CryptographicException ex)
            {
                // Any cryptographic failure, such as bad padding from a wrong key, surfaces with
                // this one message and without the original exception.
                throw new CryptographicException("Invalid key?");
            }
        }

        public static void GetStrongRandom(byte[] buffer)
        {
            using (var provider = new RNGCryptoServiceProvider())
            {
                provider.GetBytes(buffer);
            }
        }

        public static byte[] GetStrongRandom(int length)
        {
            byte[] buffer = new byte[length];
            using (var provider = new RNGCryptoServiceProvider())
            {
                provider.GetBytes(buffer);
            }
            return buffer;
        }

        public static EncryptedString EncryptSecretString(PinnedArray key, string secret)
        {
            return new EncryptedString(CryptoSyntaxStart + Convert.ToBase64String(EncryptSecret(key, Encoding.UTF8.GetBytes(secret))) + CryptoSyntaxEnd);
        }

        public static string DecryptSecretString(PinnedArray key, string secret)
        {
            // Strings without the markers are treated as plain text and returned unchanged.
            if (!IsCryptoSyntax(secret))
                return secret;
            // Strips the 3-character prefix and the 2-character suffix: a 9-character value
            // becomes Substring(3, 4).
            byte[] encrypted = Convert.FromBase64String(secret.Substring(CryptoSyntaxStart.Length, secret.Length-CryptoSyntaxStart.Length-CryptoSyntaxEnd.Length));
            return Encoding.UTF8.GetString(DecryptSecret(key, encrypted));
        }

        public static bool IsCryptoSyntax(string secret)
        {
            return secret.StartsWith(CryptoSyntaxStart) && secret.EndsWith(CryptoSyntaxEnd);
        }

        public static string DecryptSecretString(PinnedArray key, EncryptedString secret)
        {
            return DecryptSecretString(key, secret.Value);
        }

        public static byte[] Protect(byte[] secretToProtect, DataProtectionScope scope)
        {
            // A fresh 32-byte entropy is drawn on each call and stored in front of the DPAPI
            // output, so the same input protects to different bytes each time.
            byte[] entropy = GetStrongRandom(32);
            byte[] encryptedSecret = ProtectedData.Protect(secretToProtect, entropy, scope);

            byte[] result = new byte[encryptedSecret.Length + entropy.Length];
            entropy.CopyTo(result, 0);
            encryptedSecret.CopyTo(result, entropy.Length);
            return result;
        }

        public static PinnedArray Unprotect(byte[] encryptedSecret, DataProtectionScope scope)
        {
            byte[] entropy = new byte[32];
            // Input shorter than 32 bytes makes this length negative, and the allocation throws
            // OverflowException.
            byte[] secret = new byte[encryptedSecret.Length - entropy.Length];
            Array.Copy(encryptedSecret, 0, entropy, 0, entropy.Length);
            Array.Copy(encryptedSecret, entropy.Length, secret, 0, secret.Length);
            return new PinnedArray(ProtectedData.Unprotect(secret, entropy, scope));
        }

        public static string ProtectString(string value, DataProtectionScope scope)
        {
            return Convert.ToBase64String(Protect(Encoding.UTF8.GetBytes(value), scope));
        }

        public static string UnprotectString(string value, DataProtectionScope scope)
        {
            // Disposing zeroes the decrypted bytes once the string has been built from them.
            using (var unprotected = Unprotect(Convert.FromBase64String(value), scope))
                return Encoding.UTF8.GetString(unprotected.Array);
        }

        public static byte[] ComputeHashSHA256(byte[] input)
        {
            using (var hashAlgorithm = new SHA256Managed())
            {
                return hashAlgorithm.ComputeHash(input);
            }
        }
    }
}
