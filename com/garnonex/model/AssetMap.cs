/*
 * Keeps AssetMapping records under string keys in a SortedList ordered by key, and stores them as
 * XML in assetMap.xml. The file is read from the context's XML data directory, or from ./data/
 * when there is no context or it gives no directory. The directory is joined straight to the file
 * name, so it needs a trailing separator. load replaces the whole list from the file and save
 * writes the whole list back. The other methods wrap the list as a map.
 */
using System;
using System.Collections.Generic;
using Xstream.Core;

namespace com.garnonex.model {
    public class AssetMap {

        private static String DEFAULT_DATA_DIR = "./data/";
        private ConnectionContext context;
        private SortedList<String, AssetMapping> mappings = new SortedList<String, AssetMapping>();

        public AssetMap(ConnectionContext context) {
            this.context = context;
        }

        /// <summary>
        /// Every exception is swallowed. A read failure happens before clear and leaves the current
        /// entries in place. A deserialization or cast failure happens after clear and leaves the
        /// map empty.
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

                 path += "assetMap.xml";

                 String xml = com.garnonex.util.FileUtil.ReadStringFromFile(path);
                this.clear();
                this.mappings = (SortedList<String, AssetMapping>)this.getXStream().FromXml(xml);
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

            path += "assetMap.xml";

            String xml = this.getXStream().ToXml(this.mappings);
            com.garnonex.util.FileUtil.WriteStringToFile(path, xml);
        }

        /// <summary>
        /// Builds a new serializer on each call with the same two aliases, the list type as
        /// mappings and each record as AssetMapping, so save writes the form that load reads back.
        /// </summary>
        private XStream getXStream() {
            XStream xstream = new XStream();
	        xstream.Alias("mappings", this.mappings.GetType());
	        xstream.Alias("AssetMapping", typeof(AssetMapping) );
	        return xstream;
        }

        public void clear() {
            this.mappings.Clear();
        }

        public Boolean containsKey(String key) {
            return this.mappings.ContainsKey(key);
        }

        public Boolean containsValue(AssetMapping value) {
            return this.mappings.ContainsValue(value);
        }

        /// <summary>
        /// The SortedList indexer throws KeyNotFoundException for an absent key, whereas remove
        /// returns null in that case.
        /// </summary>
        public AssetMapping get(String key) {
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

        public IList<AssetMapping> values() {
            return this.mappings.Values;
        }

        /// <summary>
        /// The existing entry is removed first because SortedList.Add throws on a duplicate key;
        /// the net effect is a replace.
        /// </summary>
        public AssetMapping put(String key, AssetMapping value) {
            if(this.mappings.ContainsKey(key)) {
                this.mappings.Remove(key);
            }

            this.mappings.Add(key, value);

            return value;
        }

        /// <summary>
        /// Copies t's entries in key order by index, overwriting any entry with an equal key; t is
        /// not modified.
        /// </summary>
        public void putAll(SortedList<String, AssetMapping> t) {
            for(int i = 0; i < t.Count; i++) {
                if(this.mappings.ContainsKey(t.Keys[i])) {
                    this.mappings.Remove(t.Keys[i]);
                }
                this.mappings.Add(t.Keys[i], t[t.Keys[i]]);
            }
        }

        public AssetMapping remove(String key) {
            if(this.mappings.IndexOfKey(key) >= 0) {
                AssetMapping value = this.mappings[key];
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
