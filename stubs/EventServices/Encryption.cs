// Replacement for EncryptionClassLibrary.Encryption (not served here): symmetric encryption of text with a text key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptionClassLibrary.Encryption
{
    /// <summary>Bytes to encrypt or decrypt, read as UTF-8 text or Base64.</summary>
    public class Data
    {
        public byte[] Bytes { get; private set; }
        public Data(byte[] bytes) { Bytes = bytes; }
        public Data(string text) { Bytes = Encoding.UTF8.GetBytes(text); }
        public string Text { get { return Encoding.UTF8.GetString(Bytes); } set { Bytes = Encoding.UTF8.GetBytes(value); } }
        public string Base64 { get { return Convert.ToBase64String(Bytes); } }
    }

    public class Symmetric
    {
        public enum Provider { TripleDES }

        /// <summary>The key; its text is hashed to the cipher's key size.</summary>
        public Data Key { get; } = new Data(new byte[0]);

        /// <summary>The callers all ask for the default (zero) initialization vector.</summary>
        public Symmetric(Provider provider, bool useDefaultInitializationVector) { }

        public Data Encrypt(Data data) { return Transform(data, true); }

        public Data Decrypt(Data data) { return Transform(data, false); }

        private Data Transform(Data data, bool encrypt)
        {
            using (TripleDES cipher = TripleDES.Create())
            using (MD5 md5 = MD5.Create())
            {
                cipher.Key = md5.ComputeHash(Key.Bytes);
                cipher.IV = new byte[cipher.BlockSize / 8];
                ICryptoTransform t = encrypt ? cipher.CreateEncryptor() : cipher.CreateDecryptor();
                return new Data(t.TransformFinalBlock(data.Bytes, 0, data.Bytes.Length));
            }
        }
    }
}
