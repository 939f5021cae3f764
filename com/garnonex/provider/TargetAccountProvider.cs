/*
 * Account provider that reads its account file from the target-account AppSettings key, or, with
 * the path check off, from accounts/account.json if present and accounts/target.xml otherwise. The
 * parameterless constructor turns the check off, so the default paths apply. A JSON AccountKey
 * with both public and private keys becomes an AccountKeyTarget directly. Otherwise a credential
 * profile store chain is passed in too.
 */
using System.Configuration;
using com.garnonex.queue.service;
using com.garnonex.model.Event;
using com.garnonex.service.Event.stubs;

namespace com.garnonex.provider {
    public class TargetAccountProvider : AbstractAccountProvider {
        public TargetAccountProvider()
            : this(false) {
            
        }

        private string DEFAULT_PATH = "accounts/target.xml";

        #region Constructors
        /// <summary>
        /// These two constructors skip path setup, so path stays null and the given string is the
        /// only source of the account.
        /// </summary>
        public TargetAccountProvider(string accountStr)
            : base(accountStr) { }

        public TargetAccountProvider(string encodingKey, string accountStr)
            : base(encodingKey, accountStr) { }

        /// <summary>
        /// Instance field initializers run before this body, so DEFAULT_PATH is set when
        /// SetDefaultPath uses it. A missing setting throws ConnectorException during construction.
        /// </summary>
        public TargetAccountProvider(bool checkPath) {
            if (checkPath) {
                if (ConfigurationManager.AppSettings["DALRINOR2_TargetAccount"] == null) {
                    throw new ConnectorException("Can't location the Account XML file.\n\nPlease configure [DALRINOR2_TargetAccount] in AppSetting to point a Account XML file and make sure system have read permission with the Account file.");
                }
                else {
                    this.SetPath(ConfigurationManager.AppSettings["DALRINOR2_TargetAccount"]);
                }
            }
            else {
                this.SetDefaultPath(this.DEFAULT_PATH);
            }
        }
        #endregion Constructors

        #region AbstractAccountProvider Members

        /// <summary>
        /// Both keys must be non-empty; a key with only one of them takes the profile-store branch.
        /// </summary>
        protected override Account GetAccountFromAccountKey(AccountKey accountKey) {

            if (!string.IsNullOrEmpty(accountKey.publicKey)
                && !string.IsNullOrEmpty(accountKey.privateKey)) {
                return new AccountKeyTarget(accountKey);
            }

            return new AccountKeyTarget(accountKey, new Amazon.Runtime.CredentialManagement.CredentialProfileStoreChain());
        } 

        #endregion
    }
}
