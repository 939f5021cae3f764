/*
 * Describes the start of an update-TM asset that may be linked to an asset task. It holds the file
 * type and extension, a description usable as job metadata, and a source/target language pair.
 * parseNode fills fields from XML child elements, and validate requires the update-TM asset ID and
 * both language codes before running the base checks. The event is serialized either through
 * appendElements for the base document builder or through the static RanderToXML string builder.
 * The second of these omits null strings but always emits the file type.
 */
using System;
using System.Text;
using System.Xml;
using com.garnonex.model.Event.metadata;
using com.garnonex.model.Event;
using com.garnonex.model.enm;

namespace com.garnonex.model.Event.platform
{
    public class StartUpdateTMAsset : AbsEvent
    {
        /// <summary>
        /// This link to an asset task is optional: validate does not check it, and RanderToXML
        /// omits it when it is null.
        /// </summary>
        private String relatedAssetTaskId;
        private String updateTMAssetId;
        /// <summary>
        /// This is parsed from the exact texts "Text", "HTML", "XML" or "PDF"; anything else
        /// becomes FileType.Other.
        /// </summary>
        private FileType fileType;
        private String fileExt;
        private String description;
        private String sourceLanguageCode;
        private String targetLanguageCode;

        public String getUpdateTMAssetId()
        {
            return updateTMAssetId;
        }

        public String getRelatedAssetTaskId()
        {
            return relatedAssetTaskId;
        }

        public String getDescription()
        {
            return description;
        }

        public String getFileExt()
        {
            return fileExt;
        }

        public FileType getFileType()
        {
            return fileType;
        }

        public String getSourceLanguageCode()
        {
            return sourceLanguageCode;
        }

        public String getTargetLanguageCode()
        {
            return targetLanguageCode;
        }

        public void setUpdateTMAssetId(String updateTMAssetId)
        {
            this.updateTMAssetId = updateTMAssetId;
        }

        public void setRelatedAssetTaskId(String relatedAssetTaskId)
        {
            this.relatedAssetTaskId = relatedAssetTaskId;
        }

        public void setDescription(String description)
        {
            this.description = description;
        }

        public void setFileExt(String fileExt)
        {
            this.fileExt = fileExt;
        }

        public void setFileType(FileType fileType)
        {
            this.fileType = fileType;
        }

        public void setSourceLanguageCode(String sourceLanguageCode)
        {
            this.sourceLanguageCode = sourceLanguageCode;
        }

        public void setTargetLanguageCode(String targetLanguageCode)
        {
            this.targetLanguageCode = targetLanguageCode;
        }

        /// <summary>
        /// Reparses the description on each call. A MetadataException becomes a null result, and
        /// any other exception is not caught.
        /// </summary>
        public IJobMetadata getJobMetadata()
        {
            try
            {
                return MetadataFactory.getJobMetadataFromXml(this.description);
            }
            catch (MetadataException)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and only the first failure is reported. With an empty
        /// updateTMAssetId and an empty source code, for example, only "Invalid updateTMAsset ID."
        /// is returned. The file type, extension, description and related task ID are not checked.
        /// </summary>
        public String validate()
        {
            if (this.updateTMAssetId == null || this.updateTMAssetId.Length == 0)
                return "Invalid updateTMAsset ID.";

            if (this.sourceLanguageCode == null || this.sourceLanguageCode.Length == 0)
                return "Invalid source language code.";

            if (this.targetLanguageCode == null || this.targetLanguageCode.Length == 0)
                return "Invalid target language code.";

            return base.validate();
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.StartUpdateTMAsset";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Tag names are compared after lowercasing both sides, and each matching branch
            // returns immediately. Elements outside the seven known names are ignored, and a
            // repeated element overwrites the earlier value.
            if (childNode.Name.ToLower() == "relatedAssetTaskId".ToLower())
            {
                this.setRelatedAssetTaskId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "updateTMAssetId".ToLower())
            {
                this.setUpdateTMAssetId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "fileType".ToLower())
            {
                // The comparison here is exact and case-sensitive, so "xml" maps to FileType.Other
                // while "XML" maps to FileType.XML.
                if (childNode.InnerText.Equals("Text")) this.setFileType(FileType.Text);
                else if (childNode.InnerText.Equals("HTML")) this.setFileType(FileType.HTML);
                else if (childNode.InnerText.Equals("XML")) this.setFileType(FileType.XML);
                else if (childNode.InnerText.Equals("PDF")) this.setFileType(FileType.PDF);
                else this.setFileType(FileType.Other);
                return;
            }
            if (childNode.Name.ToLower() == "fileExt".ToLower())
            {
                this.setFileExt(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "description".ToLower())
            {
                this.setDescription(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "sourceLanguageCode".ToLower())
            {
                this.setSourceLanguageCode(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "targetLanguageCode".ToLower())
            {
                this.setTargetLanguageCode(childNode.InnerText);
                return;
            }
        }


        /// <summary>
        /// Writes all seven fields, including null strings, leaving null handling to appendElement.
        /// The file type goes out by member name, which parseNode reads back to the same member.
        /// </summary>
        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "relatedAssetTaskId", this.getRelatedAssetTaskId());
            appendElement(doc, root, "updateTMAssetId", this.getUpdateTMAssetId());
            appendElement(doc, root, "fileType", this.getFileType().ToString());
            appendElement(doc, root, "fileExt", this.getFileExt());
            appendElement(doc, root, "description", this.getDescription());
            appendElement(doc, root, "sourceLanguageCode", this.getSourceLanguageCode());
            appendElement(doc, root, "targetLanguageCode", this.getTargetLanguageCode());
        }

        private static String escapeXml(Object value)
        {
            // Escapes XML special characters in the value's text and keeps null as null.
            return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// This event has no element that is written unconditionally except fileType, eventId and
        /// createDate. Each string field is omitted when null, but an empty string still produces
        /// an empty element.
        /// </summary>
        public static String RanderToXML(StartUpdateTMAsset eventObject)
        {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<com.garnonex.model.event.platform.StartUpdateTMAsset>\n");

            if (eventObject.getRelatedAssetTaskId() != null)
                xml.Append("  <relatedAssetTaskId>" + escapeXml(eventObject.getRelatedAssetTaskId()) + "</relatedAssetTaskId>\n");

            if (eventObject.getUpdateTMAssetId() != null)
                xml.Append("  <updateTMAssetId>" + escapeXml(eventObject.getUpdateTMAssetId()) + "</updateTMAssetId>\n");

            // Enum member names are identifiers, so they need no escaping.
            xml.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");

            if (eventObject.getFileExt() != null)
                xml.Append("  <fileExt>" + escapeXml(eventObject.getFileExt()) + "</fileExt>\n");

            if (eventObject.getDescription() != null)
                xml.Append("  <description>" + escapeXml(eventObject.getDescription()) + "</description>\n");

            if (eventObject.getSourceLanguageCode() != null)
                xml.Append("  <sourceLanguageCode>" + escapeXml(eventObject.getSourceLanguageCode()) + "</sourceLanguageCode>\n");

            if (eventObject.getTargetLanguageCode() != null)
                xml.Append("  <targetLanguageCode>" + escapeXml(eventObject.getTargetLanguageCode()) + "</targetLanguageCode>\n");

            // The base fields are written after the asset fields. A null eventId becomes an empty
            // element because concatenation turns null into "".
            xml.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            xml.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");

            if (eventObject.getSourceAccountId() != null)
                xml.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");

            if (eventObject.getTargetAccountId() != null)
                xml.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");

            xml.Append("</com.garnonex.model.event.platform.StartUpdateTMAsset>");
            return xml.ToString();
        }
    }
}
