/*
 * Keeps AssetTaskMapping records under string keys in a SortedList ordered by key, and stores them
 * as XML in assetTaskMap.xml. The file is read from the context's XML data directory, or from
 * ./data/ when there is no context or it gives no directory. The directory is joined straight to
 * the file name, so it needs a trailing separator. load swaps in the deserialized list without
 * clearing first, and save writes the whole list back.
 */
using System;
using System.Collections.Generic;
using Xstream.Core;

namespace com.garnonex.model {
    public class AssetTaskMap {

        private static String DEFAULT_DATA_DIR = "./data/";
        private ConnectionContext context;
        private SortedList<String, AssetTaskMapping> mappings = new SortedList<String, AssetTaskMapping>();

        public AssetTaskMap(ConnectionContext context) {
            this.context = context;
        }

        /// <summary>
        /// Every exception is swallowed, and the field is only assigned after a successful read,
        /// deserialize and cast, so any failure leaves the previous entries in place.
        /// </summary>
        public void load() {
            try {

                 String path = null;
                 if(this.context == null || this.context.getXmlDataDirectory() == null) {
                     path = DEFAULT_DATA_DIR;
                 }
                 else {
                     path = this.context.getXmlDataDirectory();
                 }

                 path += "assetTaskMap.xml";

                 String xml = com.garnonex.util.FileUtil.ReadStringFromFile(path);
                this.mappings = (SortedList<String, AssetTaskMapping>)this.getXStream().FromXml(xml);
            }
            catch(Exception) {
            }
        }

        public void save() {
            String path = null;
            if(this.context == null || this.context.getXmlDataDirectory() == null) {
                path = DEFAULT_DATA_DIR;
            }
            else {
                path = this.context.getXmlDataDirectory();
            }

            path += "assetTaskMap.xml";

            String xml = this.getXStream().ToXml(this.mappings);
            com.garnonex.util.FileUtil.WriteStringToFile(path, xml);
        }

        /// <summary>
        /// Builds a new serializer on each call with the list aliased as mappings and each record
        /// as AssetTaskMapping, the same form for both save and load.
        /// </summary>
        private XStream getXStream() {
            XStream xstream = new XStream();
	        xstream.Alias("mappings", this.mappings.GetType());
	        xstream.Alias("AssetTaskMapping", typeof(AssetTaskMapping) );
	        return xstream;
        }

        public void clear() {
            this.mappings.Clear();
        }

        public Boolean containsKey(String key) {
            return this.mappings.ContainsKey(key);
        }

        public Boolean containsValue(AssetTaskMapping value) {
            return this.mappings.ContainsValue(value);
        }

        /// <summary>
        /// The SortedList indexer throws KeyNotFoundException for an absent key; remove returns
        /// null instead.
        /// </summary>
        public AssetTaskMapping get(String key) {
            return this.mappings[key];
        }

        public Boolean isEmpty() {
            if(this.mappings.Count == 0) {
                return true;
            }
            return false;
        }

        public IList<String> keys() {
            return this.mappings.Keys;
	    }

        public IList<AssetTaskMapping> values() {
            return this.mappings.Values;
        }

        /// <summary>
        /// Removing first avoids the exception SortedList.Add throws on a duplicate key, so this
        /// acts as a replace and returns the stored value.
        /// </summary>
        public AssetTaskMapping put(String key, AssetTaskMapping value) {
            if(this.mappings.ContainsKey(key)) {
                this.mappings.Remove(key);
            }

            this.mappings.Add(key, value);

            return value;
        }

        /// <summary>
        /// Walks t by index in key order, overwriting entries with equal keys; t is not modified.
        /// </summary>
        public void putAll(SortedList<String, AssetTaskMapping> t) {
            for(int i = 0; i < t.Count; i++) {
                if(this.mappings.ContainsKey(t.Keys[i])) {
                    this.mappings.Remove(t.Keys[i]);
                }
                this.mappings.Add(t.Keys[i], t[t.Keys[i]]);
            }
        }

        public AssetTaskMapping remove(String key) {
            if(this.mappings.IndexOfKey(key) >= 0) {
                AssetTaskMapping value = this.mappings[key];
                this.mappings.Remove(key);
                return value;
            }
            return null;
        }

        public int size() {
            return this.mappings.Count;
        }
    }
}
