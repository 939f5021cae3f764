// Replacement for the cloud object store client (com.garnonex.storage): a bucket is a folder under a local
// root; an upload copies the file or bytes to a key in it.
using System;
using System.Configuration;
using System.IO;

namespace com.garnonex.storage.service
{
    public class StorageClientService
    {
        private readonly string root;
        private string bucket;

        /// <summary>The root folder is the app setting GARNONEX_STORAGE_ROOT, else "storage" in the working folder.</summary>
        public StorageClientService(string root = null)
        {
            this.root = root ?? ConfigurationManager.AppSettings["GARNONEX_STORAGE_ROOT"] ?? "storage";
        }

        public void setPublicKey(string publicKey) { }

        public void setPrivateKey(string privateKey) { }

        public void setStorageBucket(string bucket) { this.bucket = bucket; }

        public void setDefaultLocalSourceDirectory(string dir) { }

        public void setDefaultLocalTargetDirectory(string dir) { }

        /// <summary>Where a key of the current bucket lies on this machine.</summary>
        public string getObjectPath(string key)
        {
            string path = Path.Combine(root, bucket ?? "", key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        public void uploadObject(string key, string sourceFilePath) { File.Copy(sourceFilePath, getObjectPath(key), true); }

        private void uploadBytes(string key, byte[] bytes) { File.WriteAllBytes(getObjectPath(key), bytes); }

        public void uploadAsset(string assetId, string fileExt, string sourceFilePath) { uploadObject(Key("assets", assetId, fileExt), sourceFilePath); }

        public void uploadAsset(string assetId, string fileExt, byte[] bytes) { uploadBytes(Key("assets", assetId, fileExt), bytes); }

        public void uploadSupportAsset(string id, string fileExt, string sourceFilePath) { uploadObject(Key("supportassets", id, fileExt), sourceFilePath); }

        public void uploadSupportAsset(string id, string fileExt, byte[] bytes) { uploadBytes(Key("supportassets", id, fileExt), bytes); }

        public void uploadUpdateTMAsset(string id, string fileExt, string sourceFilePath) { uploadObject(Key("updatetmassets", id, fileExt), sourceFilePath); }

        public void uploadUpdateTMAsset(string id, string fileExt, byte[] bytes) { uploadBytes(Key("updatetmassets", id, fileExt), bytes); }

        public void uploadAssetTaskVersion(string id, string fileExt, string sourceFilePath) { uploadObject(Key("assettasks", id, fileExt), sourceFilePath); }

        public void uploadAssetTaskVersion(string id, string fileExt, byte[] bytes) { uploadBytes(Key("assettasks", id, fileExt), bytes); }

        public void uploadUpdatedAssetTaskVersion(string id, string fileExt, string sourceFilePath) { uploadObject(Key("updatedassettasks", id, fileExt), sourceFilePath); }

        public void uploadUpdatedAssetTaskVersion(string id, string fileExt, byte[] bytes) { uploadBytes(Key("updatedassettasks", id, fileExt), bytes); }

        private static string Key(string kind, string id, string fileExt)
        {
            return kind + "/" + id + (string.IsNullOrEmpty(fileExt) ? "" : "." + fileExt.TrimStart('.'));
        }
    }
}
