/*
 * Describes a support asset being started for a project or an existing asset: its IDs, file and
 * content types, display name, tags and a description that can carry job metadata. parseNode fills
 * fields from XML child elements, and validate requires the support asset ID, a name, and at least
 * one of asset ID and project ID. Serialization goes either through appendElements, which feeds
 * the base class's appendElement, or through the static RanderToXML, which writes the text
 * directly and skips null optional strings. getJobMetadata reparses the description on each call.
 */
using System;
using System.Text;
using System.Xml;
using com.garnonex.model.Event.metadata;
using com.garnonex.model.Event;
using com.garnonex.model.enm;

namespace com.garnonex.model.Event.platform
{
    public class StartSupportAsset : AbsEvent
    {
        /// <summary>
        /// This ID is required by validate and emitted unconditionally by RanderToXML.
        /// </summary>
        private String supportAssetId;
        private String supportAssetNativeId;
        /// <summary>
        /// The project ID and asset ID are each optional on their own, but validate requires at
        /// least one of them.
        /// </summary>
        private String projectId;
        private String assetId;
        /// <summary>
        /// This is parsed from exact member names, with unknown text mapped to FileType.Other.
        /// </summary>
        private FileType fileType;
        private String fileExt;
        /// <summary>
        /// This is parsed as Legal, Marketing or, for any other text, Technical.
        /// </summary>
        private ContentType contentType;
        private String name;
        private String tags;
        private String description;

        public String getAssetId()
        {
            return assetId;
        }

        public ContentType getContentType()
        {
            return contentType;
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

        public String getName()
        {
            return name;
        }

        public String getProjectId()
        {
            return projectId;
        }

        public String getSupportAssetId()
        {
            return supportAssetId;
        }

        public string getSupportAssetNativeId()
        {
            return supportAssetNativeId;
        }

        public String getTags()
        {
            return tags;
        }

        public void setAssetId(String assetId)
        {
            this.assetId = assetId;
        }

        public void setContentType(ContentType contentType)
        {
            this.contentType = contentType;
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

        public void setName(String name)
        {
            this.name = name;
        }

        public void setProjectId(String projectId)
        {
            this.projectId = projectId;
        }

        public void setSupportAssetId(String supportAssetId)
        {
            this.supportAssetId = supportAssetId;
        }

        public void setSupportAssetNativeId(String supportAssetNativeId)
        {
            this.supportAssetNativeId = supportAssetNativeId;
        }

        public void setTags(String tags)
        {
            this.tags = tags;
        }

        /// <summary>
        /// Only a MetadataException is swallowed, in which case the method returns null. Any other
        /// failure from the factory reaches the caller.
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
        /// Returns the first failing rule's message, or the base result if everything passes. For
        /// example, with supportAssetId "s1", name "doc", assetId "" and projectId "p1", all three
        /// checks pass. With both IDs empty, the combined message is returned.
        /// </summary>
        public String validate()
        {
            if (this.supportAssetId == null || this.supportAssetId.Length == 0)
                return "Invalid support asset ID.";

            if (this.name == null || this.name.Length == 0)
                return "Invalid asset name.";

            // The project ID is only consulted when the asset ID is missing, so either one alone
            // is enough.
            if (this.assetId == null || this.assetId.Length == 0)
            {
                if (this.projectId == null || this.projectId.Length == 0)
                    return "Either a project ID or an asset ID needs to be specified.";
            }

            return base.validate();
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.StartSupportAsset";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Tag names are lowercased on both sides before comparing. The first matching branch
            // stores the inner text and returns, and unrecognised elements are ignored.
            if (childNode.Name.ToLower() == "supportAssetId".ToLower())
            {
                this.setSupportAssetId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "supportAssetNativeId".ToLower())
            {
                this.setSupportAssetNativeId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "projectId".ToLower())
            {
                this.setProjectId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "assetId".ToLower())
            {
                this.setAssetId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "fileType".ToLower())
            {
                // Value matching is case-sensitive. "HTML" gives FileType.HTML, while "html"
                // becomes FileType.Other.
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
            // The lowercased comparison means the "contentType" element written by both
            // serializers is matched here.
            if (childNode.Name.ToLower() == "ContentType".ToLower())
            {
                // Any value other than exactly "Legal" or "Marketing" becomes Technical, so an
                // empty element does too.
                if (childNode.InnerText.Equals("Legal")) this.setContentType(ContentType.Legal);
                else if (childNode.InnerText.Equals("Marketing")) this.setContentType(ContentType.Marketing);
                else this.setContentType(ContentType.Technical);
                return;
            }
            if (childNode.Name.ToLower() == "name".ToLower())
            {
                this.setName(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "tags".ToLower())
            {
                this.setTags(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "description".ToLower())
            {
                this.setDescription(childNode.InnerText);
                return;
            }
        }


        /// <summary>
        /// Writes all ten fields in declaration order, nulls included, and leaves any null handling
        /// to appendElement. Enums go out as their member names.
        /// </summary>
        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "supportAssetId", this.getSupportAssetId());
            appendElement(doc, root, "supportAssetNativeId", this.getSupportAssetNativeId());
            appendElement(doc, root, "projectId", this.getProjectId());
            appendElement(doc, root, "assetId", this.getAssetId());
            appendElement(doc, root, "fileType", this.getFileType().ToString());
            appendElement(doc, root, "fileExt", this.getFileExt());
            appendElement(doc, root, "contentType", this.getContentType().ToString());
            appendElement(doc, root, "name", this.getName());
            appendElement(doc, root, "tags", this.getTags());
            appendElement(doc, root, "description", this.getDescription());
        }

        private static String escapeXml(Object value)
        {
            // Escapes XML special characters; null stays null.
            return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// The support asset ID, the two enums, eventId and createDate are emitted unconditionally.
        /// Every other string is omitted only when null. Because of that, an empty-string name
        /// still produces an empty &lt;name/&gt;-style element.
        /// </summary>
        public static String RanderToXML(StartSupportAsset eventObject)
        {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<com.garnonex.model.event.platform.StartSupportAsset>\n");
            // Even a null ID is written: concatenation turns it into "", giving an empty
            // supportAssetId element.
            xml.Append("  <supportAssetId>" + escapeXml(eventObject.getSupportAssetId()) + "</supportAssetId>\n");

            if (eventObject.getSupportAssetNativeId() != null)
                xml.Append("  <supportAssetNativeId>" + escapeXml(eventObject.getSupportAssetNativeId()) + "</supportAssetNativeId>\n");

            if (eventObject.getProjectId() != null)
                xml.Append("  <projectId>" + escapeXml(eventObject.getProjectId()) + "</projectId>\n");

            if (eventObject.getAssetId() != null)
                xml.Append("  <assetId>" + escapeXml(eventObject.getAssetId()) + "</assetId>\n");

            // Enum names are appended without escaping, since they are plain identifiers.
            xml.Append("  <fileType>" + eventObject.getFileType().ToString() + "</fileType>\n");

            if (eventObject.getFileExt() != null)
                xml.Append("  <fileExt>" + escapeXml(eventObject.getFileExt()) + "</fileExt>\n");

            xml.Append("  <contentType>" + eventObject.getContentType().ToString() + "</contentType>\n");

            if (eventObject.getName() != null)
                xml.Append("  <name>" + escapeXml(eventObject.getName()) + "</name>\n");

            if (eventObject.getTags() != null)
                xml.Append("  <tags>" + escapeXml(eventObject.getTags()) + "</tags>\n");

            if (eventObject.getDescription() != null)
                xml.Append("  <description>" + escapeXml(eventObject.getDescription()) + "</description>\n");

            // The base event fields follow the asset fields, and the optional account IDs come
            // last.
            xml.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            xml.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");

            if (eventObject.getSourceAccountId() != null)
                xml.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");

            if (eventObject.getTargetAccountId() != null)
                xml.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");

            xml.Append("</com.garnonex.model.event.platform.StartSupportAsset>");
            return xml.ToString();
        }
    }
}
