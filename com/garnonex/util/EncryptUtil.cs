using System;
using System.Text;
using System.Security.Cryptography;
using EncryptionClassLibrary.Encryption;

namespace com.garnonex.util {
    public class EncryptUtil {
        // Key Encryption usage (used to encrypt/decrypt private keys)
        private static string ENCRYPTION_KEY = "<ENCRYPTION_KEY_PLACEHOLDER>";

        // Encrypt a key
        public static string encryptKey(string key) {
            return encryptKey(ENCRYPTION_KEY, key);
        }

        public static string encryptKey(string encryptionKey, string key) {
            Symmetric sym = new Symmetric(Symmetric.Provider.TripleDES, true);
            sym.Key.Text = encryptionKey;
            Data data = sym.Encrypt(new Data(key));
            return data.Base64;
        }


        // Decrypt a key
        public static string decryptKey(string key) {
            return decryptKey(ENCRYPTION_KEY, key);
        }
        public static string decryptKey(string encryptionKey, string key) {

            if (string.IsNullOrEmpty(encryptionKey)) {
                throw new ArgumentException("Encoding key not provided, cannot decode");
            }

            Symmetric sym = new Symmetric(Symmetric.Provider.TripleDES, true);
            sym.Key.Text = encryptionKey;
            Data data = new Data(Convert.FromBase64String(key));
            data = sym.Decrypt(data);
            return data.Text;
        }


        /// <summary>
        /// Returns a key truncated or padded to the MinSize of the DESCypto provider's legal key sizes.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static byte[] GetLegalKey(String key) {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            int minLength = provider.LegalKeySizes[0].MinSize;

            // If key too long, truncate
            if (key.Length * 8 > minLength) {
                key = key.Substring(0, minLength / 8);
            }
            // If key too small, pad
            else if (key.Length * 8 < minLength) {
                key = key.PadRight(minLength / 8, ' ');
            }

            return ASCIIEncoding.ASCII.GetBytes(key);
        }
    }
}
