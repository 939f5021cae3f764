/*
 * Account provider that reads its account file from the source-account AppSettings key, or, with
 * the path check off, from accounts/account.json if present and accounts/source.xml otherwise. The
 * parameterless constructor turns the check on. A JSON AccountKey with both public and private
 * keys becomes an AccountKeySource directly. Otherwise a credential profile store chain is passed
 * in as well.
 */
using System.Configuration;
using com.garnonex.queue.service;
using com.garnonex.model.Event;
using com.garnonex.service.Event.stubs;

namespace com.garnonex.provider {
    public class SourceAccountProvider : AbstractAccountProvider {
        public SourceAccountProvider()
            : this(true) {
            
        }

        private string DEFAULT_PATH = "accounts/source.xml";

        #region Constructors
        /// <summary>
        /// Instance field initializers run before this body, so DEFAULT_PATH is already set here. A
        /// missing setting throws ConnectorException at construction. The configured path is not
        /// checked and nothing loads until get.
        /// </summary>
        public SourceAccountProvider(bool checkPath) {
            if (checkPath) {
                if (ConfigurationManager.AppSettings["DALRINOR2_SourceAccount"] == null) {
                    throw new ConnectorException("Can't location the Account XML file.\n\nPlease configure [DALRINOR2_SourceAccount] in AppSetting to point a Account XML file and make sure system have read permission with the Account file.");
                }
                else {
                    this.SetPath(ConfigurationManager.AppSettings["DALRINOR2_SourceAccount"]);
                }
            }
            else {
                this.SetDefaultPath(this.DEFAULT_PATH);
            }
        }

        /// <summary>
        /// These two constructors skip path setup, so path stays null and the given string is the
        /// only source of the account.
        /// </summary>
        public SourceAccountProvider(string accountStr)
            : base(accountStr) { }

        public SourceAccountProvider(string encodingKey, string accountStr)
            : base(encodingKey, accountStr) { }
        #endregion Constructors

        #region Implementations
        /// <summary>
        /// Both keys must be non-empty; a key with only one of them goes to the profile-store
        /// branch.
        /// </summary>
        protected override Account GetAccountFromAccountKey(AccountKey accountKey) {
            if (!string.IsNullOrEmpty(accountKey.publicKey)
                && !string.IsNullOrEmpty(accountKey.privateKey)) {
                return new AccountKeySource(accountKey);
            }

            return new AccountKeySource(accountKey, new Amazon.Runtime.CredentialManagement.CredentialProfileStoreChain());
        } 
        #endregion Implementations
    }
}
