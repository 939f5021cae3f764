/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, and the ciphertext
 * travels as Base64. Both directions call PrepareProvider, which derives a 16-byte key from the
 * caller's passphrase with PBKDF2 over a fixed salt and sets a fixed IV. Decode therefore only
 * recovers text encoded with the same passphrase.
 */
using System.Text;
using System.Security.Cryptography;

namespace com.garnonex.util {
    public class AESEncryptUtil {

        private static string IV = "AES_ENCRYPT_BYTE";
        private static string SALT = "AES_ENCRY_UTIL_SALT";



        public static string Encode(string encodingKey, string stringToEncode)
        {
            using( var provider = new AesCryptoServiceProvider())
            {
                byte[] strBytes = Encoding.UTF8.GetBytes(stringToEncode);

                byte[] encStrBytes = PrepareProvider(provider, encodingKey)
                    .CreateEncryptor().TransformFinalBlock(strBytes, 0, strBytes.Length);

                return System.Convert.ToBase64String(encStrBytes);
            }
        }

        public static string Decode(string encodingKey, string stringToDecode)
        {
            using (var provider = new AesCryptoServiceProvider())
            {
                byte[] encStrBytes = System.Convert.FromBase64String(stringToDecode);

                byte[] strBytes = PrepareProvider(provider, encodingKey)
                    .CreateDecryptor().TransformFinalBlock(encStrBytes, 0, encStrBytes.Length);

                return Encoding.UTF8.GetString(strBytes);
            }
        }

        private static AesCryptoServiceProvider PrepareProvider(
            AesCryptoServiceProvider provider, string encodingKey )
        {
            byte[] encKeyBytes = Encoding.UTF8.GetBytes(encodingKey);
            byte[] saltBytes = Encoding.UTF8.GetBytes(SALT);

            // Rfc2898DeriveBytes with 65536 iterations yields 16 bytes, which makes this an
            // AES-128 key.
            byte[] keyBytes = new Rfc2898DeriveBytes(encKeyBytes, saltBytes, 65536).GetBytes(16);

            provider.Key = keyBytes;
            // AES requires a 16-byte IV, so this string has to stay exactly 16 bytes in UTF-8.
            provider.IV = Encoding.UTF8.GetBytes(IV);
            provider.Mode = CipherMode.CBC;
            provider.Padding = PaddingMode.PKCS7;

            return provider;
        }

    }
}
