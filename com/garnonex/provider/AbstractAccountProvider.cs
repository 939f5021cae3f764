/*
 * Loads an Account from a string passed in or from a file at a path set by a subclass. A string
 * containing the closing Account tag is parsed as XML. Any other non-empty string is read as JSON
 * into an AccountKey, which the subclass turns into an Account. get loads lazily and caches the
 * result. refresh reloads from the stored string and falls back to the file when that string is
 * null or empty. Read and parse errors are swallowed and leave account as it was.
 */
using System;
using System.Text;
using System.IO;
using com.garnonex.model.Event;
using System.Runtime.Serialization.Json;
using com.garnonex.util;


namespace com.garnonex.provider {
    public abstract class AbstractAccountProvider{
        private Account account;
        private string path=null;
        private string encodingKey = null;
        private string accountStr;
        private string ACCOUNT_KEY_PATH = "accounts/account.json";

        public AbstractAccountProvider() {
            this.accountStr = null;
        }

        /// <summary>
        /// Parses immediately while path is still null, so only a non-empty string can yield an
        /// account here.
        /// </summary>
        public AbstractAccountProvider(string accountStr) {
            this.accountStr = accountStr;
            Refresh(accountStr);
        }

        /// <summary>
        /// The decoding key is stored before refreshing so it is set on the JSON AccountKey; the
        /// other constructors leave it null.
        /// </summary>
        public AbstractAccountProvider(string encodingKey, string accountStr) {
            this.encodingKey = encodingKey;
            this.accountStr = accountStr;
            this.refresh();
        }

        /// <summary>
        /// A file at accounts/account.json, relative to the working directory, takes precedence
        /// over the subclass's default path.
        /// </summary>
        protected void SetDefaultPath(string defaultPath) {
            if (System.IO.File.Exists(this.ACCOUNT_KEY_PATH)) {
                SetPath(this.ACCOUNT_KEY_PATH);
            }
            else {
                SetPath(defaultPath);
            }
        }

        protected void SetPath(string path) {
            this.path = path;
        }

        /// <summary>
        /// Clears the cached account and reloads from the new file only, ignoring the stored
        /// string. It returns true only if that load produced an account. If the file does not
        /// exist, the path is left unchanged, the account stays null and it returns false.
        /// </summary>
        public bool setAccountFilePath(string path) {
            account = null;
            if (File.Exists(path)) {
                SetPath(path);
                Refresh(null);
                return account!=null;
            }
            return false;
        }

        public Account get() {
            if (account == null) {
                refresh();
            }

            return account;
        }

        public void refresh() {
           Refresh(accountStr);
        }

        protected abstract Account GetAccountFromAccountKey(AccountKey accountKey);
        
        private string xmlKeySignature = "</Account>";
        protected void Refresh(string strAccount) {
            
            if (string.IsNullOrEmpty(strAccount)) {
                try {
                    strAccount = FileUtil.ReadStringFromFile(path);
                }
                catch (Exception /*ignore*/) {
                    // ignore, keep "account" as null - it is already by default
                }
            }
            try {
                
                if (!string.IsNullOrEmpty(strAccount) && !strAccount.Contains(this.xmlKeySignature)) {
                   
                    DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AccountKey));
                    // Encodes the string as UTF-16 (Encoding.Unicode) bytes for the JSON
                    // serializer to read.
                    using (MemoryStream ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strAccount)))
                    {
                        AccountKey theAccountJsonKey = (AccountKey)deserializer.ReadObject(ms);
                        theAccountJsonKey.setDecodingKey(this.encodingKey);
                        if (theAccountJsonKey != null) {
                            account = GetAccountFromAccountKey(theAccountJsonKey);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(strAccount)) {
                    account = Account.fromXml(strAccount);
                }
            }
            catch (Exception) {
                // ignore, keep "account" as null - it is already by default
            }
        }
      

    }
}
