/*
 * Holds six strings describing one asset task: its task id, a project id, a connector project id,
 * source and target language codes, and the original file extension. Each is exposed through a
 * plain getter and setter. It is the value type AssetTaskMap stores and writes to XML under the
 * alias AssetTaskMapping.
 */
using System;

namespace com.garnonex.model {
    public class AssetTaskMapping
    {

        /// <summary>
        /// All six fields default to null and are only ever set by the second constructor or the
        /// setters.
        /// </summary>
        private String dalrinorAssetTaskId;
        private String dalrinorProjectId;
        private String connectorProjectId;
        /// <summary>
        /// The language codes are free-form strings; nothing here checks or normalizes their
        /// format.
        /// </summary>
        private String sourceLanguageCode;
        private String targetLanguageCode;
        /// <summary>
        /// Stored exactly as supplied; the code does not add or strip a leading dot.
        /// </summary>
        private String originalFileExt;
    
        /// <summary>
        /// Leaves every field null; records created this way must be filled through the setters.
        /// </summary>
        public AssetTaskMapping() {
	        // Empty constructor
        }
    
        /// <summary>
        /// The argument order matches the field order: task id, the two project ids, source and
        /// target language codes, then the file extension. The values are stored without
        /// validation.
        /// </summary>
        public AssetTaskMapping(String dalrinorAssetTaskId, String dalrinorProjectId, String connectorProjectId,
    	        String sourceLanguageCode, String targetLanguageCode, String originalFileExt) {
    	    this.dalrinorAssetTaskId = dalrinorAssetTaskId;
    	    this.dalrinorProjectId = dalrinorProjectId;
    	    this.connectorProjectId = connectorProjectId;
    	    this.sourceLanguageCode = sourceLanguageCode;
    	    this.targetLanguageCode = targetLanguageCode;
    	    this.originalFileExt = originalFileExt;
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
         * @return the sourceLanguageCode
         */
        public String getSourceLanguageCode() {
	        return this.sourceLanguageCode;
        }
    
        /**
         * @param sourceLanguageCode the sourceLanguageCode to set
         */
        public void setSourceLanguageCode(String sourceLanguageCode) {
	        this.sourceLanguageCode = sourceLanguageCode;
        }
    
        /**
         * @return the targetLanguageCode
         */
        public String getTargetLanguageCode() {
	        return this.targetLanguageCode;
        }
    
        /**
         * @param targetLanguageCode the targetLanguageCode to set
         */
        public void setTargetLanguageCode(String targetLanguageCode) {
	        this.targetLanguageCode = targetLanguageCode;
        }

        /**
         * @return the dalrinorAssetTaskId
         */
        public String getDalrinorAssetTaskId() {
	        return this.dalrinorAssetTaskId;
        }
    
        /**
         * @param dalrinorAssetTaskId the dalrinorAssetTaskId to set
         */
        public void setDalrinorAssetTaskId(String dalrinorAssetTaskId) {
	        this.dalrinorAssetTaskId = dalrinorAssetTaskId;
        }

        /**
         * @return the originalFileExt
         */
        public String getOriginalFileExt() {
	        return this.originalFileExt;
        }
    
        /**
         * @param originalFileExt the originalFileExt to set
         */
        public void setOriginalFileExt(String originalFileExt) {
	        this.originalFileExt = originalFileExt;
        }
    }
}
