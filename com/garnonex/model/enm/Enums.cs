namespace com.garnonex.model.enm
{
    /// <summary>Kind of file an asset carries.</summary>
    public enum FileType { Other, Text, HTML, XML, PDF }

    /// <summary>Kind of content an asset holds.</summary>
    public enum ContentType { Technical, Marketing, Legal }

    /// <summary>Queue service an account's queue endpoint lives on.</summary>
    public enum QueueType { SQS }

    /// <summary>Object store an account's bucket lives on.</summary>
    public enum StorageType { S3 }

    /// <summary>How an account key's private key is encoded with the decoding key.</summary>
    public enum AWSKeyEncodingScheme { TRIPLEDES, AES, BLANK }

    /// <summary>Encodes and decodes a private key by one scheme, through the project's EncryptUtil and AESEncryptUtil.</summary>
    public class AWSKeyEncodingSchemeValue
    {
        public static readonly AWSKeyEncodingSchemeValue DEFAULT = new AWSKeyEncodingSchemeValue(AWSKeyEncodingScheme.TRIPLEDES);
        private readonly AWSKeyEncodingScheme scheme;

        public AWSKeyEncodingSchemeValue(AWSKeyEncodingScheme scheme) { this.scheme = scheme; }

        public AWSKeyEncodingSchemeValue(string scheme)
            : this((AWSKeyEncodingScheme)System.Enum.Parse(typeof(AWSKeyEncodingScheme), scheme, true)) { }

        public string Encode(string encodingKey, string value)
        {
            switch (scheme)
            {
                case AWSKeyEncodingScheme.BLANK: return null;
                case AWSKeyEncodingScheme.AES: return util.AESEncryptUtil.Encode(encodingKey, value);
                default: return util.EncryptUtil.encryptKey(encodingKey, value);
            }
        }

        public string Decode(string encodingKey, string value)
        {
            switch (scheme)
            {
                case AWSKeyEncodingScheme.BLANK: return null;
                case AWSKeyEncodingScheme.AES: return util.AESEncryptUtil.Decode(encodingKey, value);
                default: return util.EncryptUtil.decryptKey(encodingKey, value);
            }
        }
    }
}

namespace com.garnonex.model.Event
{
    /// <summary>Health reported by a heartbeat; Unknown (0) is written as an empty value.</summary>
    public enum HealthState { Unknown, GREEN }
}
