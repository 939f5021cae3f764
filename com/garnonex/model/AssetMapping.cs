/*
 * Holds three string identifiers, an asset id, a project id and a connector project id, behind
 * plain getters and setters; it is the value type AssetMap stores and writes to XML under the
 * alias AssetMapping.
 */
using System;

namespace com.garnonex.model {
    public class AssetMapping {
 
        private String dalrinorAssetId;
        private String dalrinorProjectId;
        private String connectorProjectId;
    
        /// <summary>
        /// Leaves all three fields null until the setters fill them.
        /// </summary>
        public AssetMapping() {
	        // Empty constructor
        }
    
        /// <summary>
        /// Stores the arguments as given, with no null or format checks.
        /// </summary>
        public AssetMapping(String dalrinorAssetId, String dalrinorProjectId, String connectorProjectId) {
    	    this.dalrinorAssetId = dalrinorAssetId;
    	    this.dalrinorProjectId = dalrinorProjectId;
    	    this.connectorProjectId = connectorProjectId;
        }
   
        /**
         * @return the connectorProjectId
         */
        public String getConnectorProjectId() {
	        return this.connectorProjectId;
        }
    
        /**
         * @param connectorProjectId the connectorProjectId to set
         */
        public void setConnectorProjectId(String connectorProjectId) {
	        this.connectorProjectId = connectorProjectId;
        }
    
        /**
         * @return the dalrinorProjectId
         */
        public String getDalrinorProjectId() {
	        return this.dalrinorProjectId;
        }

        /**
         * @param dalrinorProjectId the dalrinorProjectId to set
         */
        public void setDalrinorProjectId(String dalrinorProjectId) {
	        this.dalrinorProjectId = dalrinorProjectId;
        }

        /**
         * @return the dalrinorAssetId
         */
        public String getDalrinorAssetId() {
	        return this.dalrinorAssetId;
        }
    
        /**
         * @param dalrinorAssetId the dalrinorAssetId to set
         */
        public void setDalrinorAssetId(String dalrinorAssetId) {
	        this.dalrinorAssetId = dalrinorAssetId;
        }

    }
}
