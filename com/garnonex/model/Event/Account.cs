/*
 * Models an account in two forms. Account holds its settings itself and stores the public and
 * private keys encrypted as TripleDES base64 text, caching their clear text; it converts to and
 * from XML through XStream. The AccountKeyAccount subclasses instead read every value from an
 * AccountKey, a JSON data contract, and throw on every setter. AccountKeySource and
 * AccountKeyTarget differ only in which id, queue URL and storage location they expose. When built
 * with a credential profile store, the AWS credentials found for the key's iamUser replace the
 * keys held in the AccountKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Amazon;
using Amazon.Runtime.CredentialManagement;
using System.Security.Cryptography;
using EncryptionClassLibrary.Encryption;
using Xstream.Core;
using com.garnonex.model.enm;
using com.garnonex.util;
namespace com.garnonex.model.Event
{
    [DataContract]
    public class AccountKey
    {

        /// <summary>
        /// Not a DataMember, so it never appears in toJson output; setDecodingKey or encodeAwsKey
        /// must set it before decodedPrivateKey can decode.
        /// </summary>
        private string encodingKey = null;

        [DataMember] public string accountKeyId { get; set; }
        [DataMember] public string clientId { get; set; }
        [DataMember] public string accountId { get; set; }
        [DataMember] public string platformId { get; set; }
        [DataMember] public string iamUser { get; set; }
        [DataMember] public string publicKey { get; set; }
        [DataMember] public string privateKey { get; set; }
        [DataMember] public string encodingScheme { get; set; }
        [DataMember] public string accountType { get; set; }
        [DataMember] public string sourceQueueURL { get; set; }
        [DataMember] public string targetQueueURL { get; set; }
        [DataMember] public string queueType { get; set; }
        [DataMember] public string storageType { get; set; }

        /// <summary>
        /// Parsed again on every access; Enum.Parse is case-sensitive and throws when queueType is
        /// null or names no QueueType member, and storageTypeEnum below behaves the same way.
        /// </summary>
        public QueueType queueTypeEnum => (QueueType) Enum.Parse(typeof(QueueType), queueType);

        public StorageType storageTypeEnum =>
            (StorageType) Enum.Parse(typeof(StorageType), storageType);

        public AccountKey()
        {
        }

        /// <summary>
        /// Joins the parts with slashes and a trailing slash, e.g. platformId "p1", iamUser "u7",
        /// accountKeyId "k2" give "p1/u7/k2/"; a null part concatenates as an empty string.
        /// </summary>
        public string getSourceStorageLocation()
        {
            return platformId + "/" + getIamUser() + "/" + accountKeyId + "/";
        }

        /// <summary>
        /// Only platformId varies; every key on the same platform gets the same target location,
        /// e.g. "p1/ctt-platform-target/".
        /// </summary>
        public string getTargetStorageLocation()
        {
            return platformId + "/ctt-platform-target/";
        }

        public string getIamUser()
        {
            return iamUser;
        }

        public void setIamUser(string iamUser)
        {
            this.iamUser = iamUser;
        }

        /// <summary>
        /// For example clientId "c", accountId "a" and accountKeyId "k" give "c/a/k";
        /// AccountKeySource uses this as its id and as its producer or provider id.
        /// </summary>
        public string getFullyQualifiedAccountKey()
        {
            return clientId + "/" + accountId + "/" + accountKeyId;
        }

        /// <summary>
        /// Only DataMember properties are written, so encodingKey and the computed enum properties
        /// are left out; the stream is rewound to position 0 so the reader starts at the beginning
        /// of what was written.
        /// </summary>
        public string toJson()
        {
            MemoryStream stream = new MemoryStream();
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(AccountKey));
            serializer.WriteObject(stream, this);
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream);
            return (sr.ReadToEnd());
        }

        /// <summary>
        /// Case-insensitive; a null accountType compares as unequal, so both IsProducer and
        /// IsProvider return false for it.
        /// </summary>
        internal bool IsProducer()
        {
            return (String.Compare(this.accountType, "Producer", true) == 0);
        }

        internal bool IsProvider()
        {
            return (String.Compare(this.accountType, "Provider", true) == 0);
        }

        public void setDecodingKey(string encodingKey)
        {
            this.encodingKey = encodingKey;
        }

        /// <summary>
        /// With no stored scheme the DEFAULT scheme decodes; otherwise the scheme is rebuilt from
        /// the name that encodeAwsKey saved as text.
        /// </summary>
        public string decodedPrivateKey()
        {
            if (encodingScheme == null)
            {
                return AWSKeyEncodingSchemeValue.DEFAULT.Decode(encodingKey, privateKey);
            }

            return new AWSKeyEncodingSchemeValue(encodingScheme).Decode(encodingKey, privateKey);
        }

        /// <summary>
        /// The key and the scheme's name are stored first so decodedPrivateKey can reverse this
        /// later; privateKey is then replaced by its encoded form, so each call encodes whatever
        /// privateKey holds at that moment.
        /// </summary>
        public void encodeAwsKey(AWSKeyEncodingScheme encodingScheme, string encodingKey)
        {
            this.encodingKey = encodingKey;
            this.encodingScheme = "" + encodingScheme;
            this.privateKey = new AWSKeyEncodingSchemeValue(encodingScheme).Encode(encodingKey, this.privateKey);
            // With the BLANK scheme the public key is also dropped.
            if (encodingScheme == (AWSKeyEncodingScheme.BLANK))
            {
                this.publicKey = null;
            }

        }
    }


    /// <summary>
    /// Read-only account backed by an AccountKey; subclasses choose the id, queue endpoint and
    /// storage bucket, and every setter and validate throw NotImplementedException.
    /// </summary>
    public abstract class AccountKeyAccount : Account
    {
        private AccountKey accountKey;
        /// <summary>
        /// When non-null, these credentials supply both the public and private key instead of the
        /// AccountKey's own values.
        /// </summary>
        private Amazon.Runtime.AWSCredentials awsc;

        public abstract override string getId();

        public abstract override string getQueueEndpoint();

        public abstract override string getStorageBucket();

        public AccountKeyAccount(AccountKey accountKey)
        {
            this.accountKey = accountKey;
            this.awsc = null;
        }

        public AccountKeyAccount(AccountKey accountKey, CredentialProfileStoreChain cp)
        {
            this.accountKey = accountKey;
            // The profile is looked up by the key's iamUser name; the boolean result is not
            // checked, and the key getters use awsc only when it is non-null.
            cp.TryGetAWSCredentials(accountKey.getIamUser(), out awsc);
        }


        protected AccountKey getLicenseKey()
        {
            return accountKey;
        }

        public override string getEmail()
        {
            throw new NotImplementedException("email on AccountKey is not supported");
        }

        /// <summary>
        /// Fetches the credentials again on each call; otherwise the AccountKey's private key is
        /// decoded, which needs its decoding key set.
        /// </summary>
        public override string getPrivateKey()
        {
            if (awsc != null)
            {
                return awsc.GetCredentials().SecretKey;
            }

            return accountKey.decodedPrivateKey();
        }

        public override string getPublicKey()
        {
            if (awsc != null)
            {
                return awsc.GetCredentials().AccessKey;
            }

            return accountKey.publicKey;
        }

        public override QueueType getQueueType()
        {
            return accountKey.queueTypeEnum;
        }

        public override StorageType getStorageType()
        {
            return accountKey.storageTypeEnum;
        }

        /// <summary>
        /// Key-backed accounts always report active, and setActive cannot change that.
        /// </summary>
        public override bool isActive()
        {
            return true;
        }

        public override void setActive(bool active)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setCreateDate(DateTime createDate)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setEmail(string email)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setId(string id)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setPrivateKey(string privateKey)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setProducerId(string producerId)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setProviderId(string providerId)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setPublicKey(string publicKey)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setQueueEndpoint(string queueEndpoint)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setQueueType(QueueType queueType)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setStorageBucket(string storageBucket)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override void setStorageType(StorageType storageType)
        {
            throw new NotImplementedException("Modification to AccountKeySource is unsupported");
        }

        public override List<string> validate()
        {
            throw new NotImplementedException("Validation of AccountKeySource is unsupported");
        }

    }

    /// <summary>
    /// Exposes the source side of an AccountKey: the id is the client/account/key path, and the
    /// queue and storage come from the source fields. Producer and provider ids exist only when
    /// accountType matches, case-insensitively; otherwise an ArgumentException is thrown.
    /// </summary>
    public class AccountKeySource : AccountKeyAccount
    {
        public AccountKeySource(AccountKey accountKey) : base(accountKey)
        {
        }

        public AccountKeySource(AccountKey accountKey,CredentialProfileStoreChain cp) : base(accountKey,cp)
        {
        }
        public override String getId()
        {
            return getLicenseKey().getFullyQualifiedAccountKey();
        }

        public override String getQueueEndpoint()
        {
            return getLicenseKey().sourceQueueURL;
        }

        public override String getStorageBucket() {
            return getLicenseKey().getSourceStorageLocation();
        }

        public override string getProducerId()
        {
            if (getLicenseKey().IsProducer())
            {
                return getLicenseKey().getFullyQualifiedAccountKey();
            }

            throw new ArgumentException("Account is not producer");
        }

        public override string getProviderId()
        {
            if (getLicenseKey().IsProvider())
            {
                return getLicenseKey().getFullyQualifiedAccountKey();
            }

            throw new ArgumentException("Account is not provider");
        }
   
    }

    /// <summary>
    /// Exposes the platform's target side: the id is the platformId, the queue is targetQueueURL
    /// and storage is the shared target location. It never has a producer or provider id, and both
    /// getters throw ArgumentException.
    /// </summary>
    public class AccountKeyTarget : AccountKeyAccount
    {
        public AccountKeyTarget(AccountKey accountKey) : base(accountKey)
        {
        }

        public AccountKeyTarget(AccountKey accountKey, CredentialProfileStoreChain cp) : base(accountKey,cp)
        {
        }
        public override String getId()
        {
            return getLicenseKey().platformId;
        }

        public override String getQueueEndpoint()
        {
            return getLicenseKey().targetQueueURL;
        }

        public override String getStorageBucket()
        {
            return getLicenseKey().getTargetStorageLocation();
        }

        public override String getProducerId()
        {
            throw new ArgumentException("Target account is not producer");
        }

        public override String getProviderId()
        {
            throw new ArgumentException("Target account is not provider");
        }
    }

    /// <summary>
    /// Account whose values are set directly; keys are held encrypted, with lazily filled
    /// clear-text caches.
    /// </summary>
    public class Account
    {
        private string producerId;
        private string providerId;
        private string email;
        private string publicKey;
        private string clearPublicKey;
        /// <summary>
        /// Encrypted base64 form of the key; clearPrivateKey caches its clear text, and the same
        /// pairing holds for publicKey and clearPublicKey.
        /// </summary>
        private string privateKey;
        private string clearPrivateKey;
        private QueueType queueType;
        private string queueEndpoint;
        private StorageType storageType;
        private string storageBucket;
        /// <summary>
        /// Each new Account gets a generated id and the local creation time; fromXml and the
        /// setters can overwrite both.
        /// </summary>
        private string id = IdGenerator.createId();
        private DateTime createDate = DateTime.Now;
        private bool active = true;

        public Account()
        {
        }

        public DateTime getCreateDate()
        {
            return createDate;
        }

        public virtual string getEmail()
        {
            return email;
        }

        public virtual string getId()
        {
            return id;
        }

        /// <summary>
        /// Decrypts only when the cache is empty and encrypted text exists, then reuses the cached
        /// result.
        /// </summary>
        public virtual string getPrivateKey()
        {
            if (clearPrivateKey == null && privateKey != null)
            {
                clearPrivateKey = decryptKey(privateKey);
            }

            return clearPrivateKey;
        }

        public virtual string getProducerId()
        {
            return producerId;
        }

        public virtual string getProviderId()
        {
            return providerId;
        }

        public virtual string getPublicKey()
        {
            if (clearPublicKey == null && publicKey != null)
            {
                clearPublicKey = decryptKey(publicKey);
            }

            return clearPublicKey;
        }

        public virtual string getQueueEndpoint()
        {
            return queueEndpoint;
        }

        public virtual QueueType getQueueType()
        {
            return queueType;
        }

        public virtual string getStorageBucket()
        {
            return storageBucket;
        }

        public virtual StorageType getStorageType()
        {
            return storageType;
        }

        public virtual bool isActive()
        {
            return active;
        }

        public virtual void setActive(bool active)
        {
            this.active = active;
        }

        public virtual void setCreateDate(DateTime createDate)
        {
            this.createDate = createDate;
        }

        public virtual void setEmail(string email)
        {
            this.email = email;
        }

        public virtual void setId(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Caches the clear text and stores its encryption; the encrypted field is what validate
        /// and toXml see.
        /// </summary>
        public virtual void setPrivateKey(string privateKey)
        {
            clearPrivateKey = privateKey;
            if (clearPrivateKey != null)
            {
                this.privateKey = encryptKey(clearPrivateKey);
            }
        }

        public virtual void setProducerId(string producerId)
        {
            this.producerId = producerId;
        }

        public virtual void setProviderId(string providerId)
        {
            this.providerId = providerId;
        }

        public virtual void setPublicKey(string publicKey)
        {
            clearPublicKey = publicKey;
            if (clearPublicKey != null)
            {
                this.publicKey = encryptKey(clearPublicKey);
            }
        }

        public virtual void setQueueEndpoint(string queueEndpoint)
        {
            this.queueEndpoint = queueEndpoint;
        }

        public virtual void setQueueType(QueueType queueType)
        {
            this.queueType = queueType;
        }

        public virtual void setStorageBucket(string storageBucket)
        {
            this.storageBucket = storageBucket;
        }

        public virtual void setStorageType(StorageType storageType)
        {
            this.storageType = storageType;
        }

        /// <summary>
        /// Checks the encrypted key fields, not the caches, and treats whitespace-only values as
        /// missing. Returns null when nothing is wrong, not an empty list; e.g. an email of "  "
        /// with both keys set yields one entry, "No email was specified.".
        /// </summary>
        public virtual List<string> validate()
        {
            List<string> errors = new List<string>();
            if (email == null || email.Trim().Length == 0)
            {
                errors.Add("No email was specified.");
            }

            if (publicKey == null || publicKey.Trim().Length == 0)
            {
                errors.Add("No public key was specified.");
            }

            if (privateKey == null || privateKey.Trim().Length == 0)
            {
                errors.Add("No private key was specified.");
            }

            if (errors.Count == 0)
            {
                return null;
            }

            return errors;
        }

        /// <summary>
        /// The alias maps the "Account" element to this type; the as cast yields null if the XML
        /// produces some other type.
        /// </summary>
        public static Account fromXml(string xml)
        {
            XStream xstream = new XStream();
            xstream.Alias("Account", typeof(Account));
            return xstream.FromXml(xml) as Account;
        }

        /// <summary>
        /// Clears the clear-text caches first so only encrypted keys are written; the passed
        /// account loses its caches and decrypts again on the next get.
        /// </summary>
        public static string toXml(Account account)
        {
            account.clearPublicKey = null;
            account.clearPrivateKey = null;
            XStream xstream = new XStream();
            xstream.Alias("Account", typeof(Account));
            return xstream.ToXml(account);
        }

        /// <summary>
        /// TripleDES through the Symmetric helper with a text key; the ciphertext is returned as
        /// base64 so it fits in a string field.
        /// </summary>
        private string encryptKey(string key)
        {
            string encryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            Symmetric symmetric = new Symmetric(Symmetric.Provider.TripleDES, true);
            symmetric.Key.Text = encryptionKey;
            return symmetric.Encrypt(new Data(key)).Base64;
        }

        /// <summary>
        /// Reverses encryptKey: base64 decode, TripleDES decrypt with the same key text, then read
        /// the bytes back as text.
        /// </summary>
        private string decryptKey(string key)
        {
            string encryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            Symmetric symmetric = new Symmetric(Symmetric.Provider.TripleDES, true);
            symmetric.Key.Text = encryptionKey;
            Data data = new Data(Convert.FromBase64String(key));
            data = symmetric.Decrypt(data);
            return data.Text;
        }
    }
}
