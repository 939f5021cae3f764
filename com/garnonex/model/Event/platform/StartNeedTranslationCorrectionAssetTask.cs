/*
 * Describes an asset task that needs translation correction: the task, project and asset IDs, the
 * project name and deadline, the file and content types, display fields and a source/target
 * language pair. parseNode fills the object one XML child element at a time, and validate checks
 * the required IDs and language codes. The object is written back either through appendElements,
 * which passes every value to the base class's appendElement, or through the static RanderToXML,
 * which concatenates the text itself and skips null strings. The description also serves as input
 * to getJobMetadata, which parses it on demand.
 */
using System;
using System.Text;
using System.Xml;
using com.garnonex.model.Event.metadata;
using com.garnonex.model.Event;
using com.garnonex.model.enm;

namespace com.garnonex.model.Event.platform
{
    public class StartNeedTranslationCorrectionAssetTask : AbsEvent
    {
        private String assetTaskId;
        private String projectId;
        private String projectName;
        /// <summary>
        /// This is a value type, so until it is set it holds DateTime.MinValue. Both writers emit
        /// it unconditionally.
        /// </summary>
        private DateTime projectDeadline;
        private String assetId;
        /// <summary>
        /// Only the exact texts "Text", "HTML", "XML" and "PDF" map to their members when parsed.
        /// Every other text becomes FileType.Other.
        /// </summary>
        private FileType fileType;
        private String fileExt;
        private ContentType contentType;
        private String name;
        /// <summary>
        /// Tags are held and serialized as one string and are never split here.
        /// </summary>
        private String tags;
        /// <summary>
        /// Free text that is also parsed as job metadata XML by getJobMetadata.
        /// </summary>
        private String description;
        private String sourceLanguageCode;
        private String targetLanguageCode;

        public String getAssetId()
        {
            return assetId;
        }

        public String getAssetTaskId()
        {
            return assetTaskId;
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

        public DateTime getProjectDeadline()
        {
            return projectDeadline;
        }

        public String getProjectName()
        {
            return projectName;
        }

        public String getSourceLanguageCode()
        {
            return sourceLanguageCode;
        }

        public String getTags()
        {
            return tags;
        }

        public String getTargetLanguageCode()
        {
            return targetLanguageCode;
        }

        public void setAssetId(String assetId)
        {
            this.assetId = assetId;
        }

        public void setAssetTaskId(String assetTaskId)
        {
            this.assetTaskId = assetTaskId;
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

        public void setProjectName(String projectName)
        {
            this.projectName = projectName;
        }

        public void setProjectDeadline(DateTime projectDeadline)
        {
            this.projectDeadline = projectDeadline;
        }

        public void setSourceLanguageCode(String sourceLanguageCode)
        {
            this.sourceLanguageCode = sourceLanguageCode;
        }

        public void setTags(String tags)
        {
            this.tags = tags;
        }

        public void setTargetLanguageCode(String targetLanguageCode)
        {
            this.targetLanguageCode = targetLanguageCode;
        }

        /// <summary>
        /// The description is parsed again on every call. A MetadataException is turned into null,
        /// so a missing or malformed description gives null rather than an error. Other exception
        /// types still propagate.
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
        /// Required fields are checked in a fixed order, and only the first failure is reported.
        /// For example, if both the task ID and the asset ID are empty, only "Invalid asset task
        /// ID." comes back. The project name, deadline, file type, content type and display fields
        /// are not checked.
        /// </summary>
        public String validate()
        {
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
                return "Invalid asset task ID.";

            if (this.assetId == null || this.assetId.Length == 0)
                return "Invalid asset ID.";

            if (this.projectId == null || this.projectId.Length == 0)
                return "Invalid project ID.";

            if (this.sourceLanguageCode == null || this.sourceLanguageCode.Length == 0)
                return "Invalid source language code.";

            if (this.targetLanguageCode == null || this.targetLanguageCode.Length == 0)
                return "Invalid target language code.";

            return base.validate();
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.StartNeedTranslationCorrectionAssetTask";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Tag names are compared case-insensitively, and the first matching branch returns. If
            // an element repeats, its last occurrence wins. Unknown elements fall through and
            // change nothing.
            if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                this.setAssetTaskId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "projectId".ToLower())
            {
                this.setProjectId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "projectName".ToLower())
            {
                this.setProjectName(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "projectDeadline".ToLower())
            {
                // The deadline text is converted with the base class's dateTimeFromJavaXml. The
                // writers format it with xmlJavaDateTime.
                this.setProjectDeadline(dateTimeFromJavaXml(childNode.InnerText));
                return;
            }
            if (childNode.Name.ToLower() == "assetId".ToLower())
            {
                this.setAssetId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "fileType".ToLower())
            {
                // The value comparison is exact and case-sensitive, unlike the tag match. "PDF"
                // sets FileType.PDF, but "pdf" or an empty element falls through to
                // FileType.Other.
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
            // The tag is matched after lowercasing, so the "contentType" that both writers emit is
            // read back here.
            if (childNode.Name.ToLower() == "ContentType".ToLower())
            {
                // Only "Legal" and "Marketing" are recognised. Any other text, including an empty
                // one, becomes ContentType.Technical.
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
        /// Every field is written in a fixed order, including null strings; what a null produces is
        /// up to appendElement. Both enums are written by member name through ToString, which the
        /// exact-match comparisons in parseNode accept again.
        /// </summary>
        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
            appendElement(doc, root, "projectId", this.getProjectId());
            appendElement(doc, root, "projectName", this.getProjectName());
            // The deadline is turned into text before it is handed over, so appendElement only
            // ever receives strings.
            appendElement(doc, root, "projectDeadline", xmlJavaDateTime(this.getProjectDeadline()));
            appendElement(doc, root, "assetId", this.getAssetId());
            appendElement(doc, root, "fileType", this.getFileType().ToString());
            appendElement(doc, root, "fileExt", this.getFileExt());
            appendElement(doc, root, "contentType", this.getContentType().ToString());
            appendElement(doc, root, "name", this.getName());
            appendElement(doc, root, "tags", this.getTags());
            appendElement(doc, root, "description", this.getDescription());
            appendElement(doc, root, "sourceLanguageCode", this.getSourceLanguageCode());
            appendElement(doc, root, "targetLanguageCode", this.getTargetLanguageCode());
        }

        private static String escapeXml(Object value)
        {
            // Escapes XML special characters in the value's string form and keeps null as null,
            // for use by RanderToXML.
            return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// The task-specific elements come first, then eventId and createDate, then the optional
        /// account IDs. The task ID, deadline, file type, content type, eventId and createDate are
        /// emitted unconditionally. Other strings are skipped only when null, so an empty string
        /// still yields an empty element.
        /// </summary>
        public static String RanderToXML(StartNeedTranslationCorrectionAssetTask eventObject)
        {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<com.garnonex.model.event.platform.StartNeedTranslationCorrectionAssetTask>\n");
            // This element is written even when the ID is null: string concatenation turns null
            // into "", giving an empty assetTaskId element.
            xml.Append("  <assetTaskId>" + escapeXml(eventObject.getAssetTaskId()) + "</assetTaskId>\n");

            if (eventObject.getProjectId() != null)
                xml.Append("  <projectId>" + escapeXml(eventObject.getProjectId()) + "</projectId>\n");

            if (eventObject.getProjectName() != null)
                xml.Append("  <projectName>" + escapeXml(eventObject.getProjectName()) + "</projectName>\n");

            eventObject.getProjectDeadline();
            xml.Append("  <projectDeadline>" + xmlJavaDateTime(eventObject.getProjectDeadline()) + "</projectDeadline>\n");

            if (eventObject.getAssetId() != null)
                xml.Append("  <assetId>" + escapeXml(eventObject.getAssetId()) + "</assetId>\n");

            // Enum member names cannot contain XML special characters, so they are appended
            // without escaping.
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

            if (eventObject.getSourceLanguageCode() != null)
                xml.Append("  <sourceLanguageCode>" + escapeXml(eventObject.getSourceLanguageCode()) + "</sourceLanguageCode>\n");

            if (eventObject.getTargetLanguageCode() != null)
                xml.Append("  <targetLanguageCode>" + escapeXml(eventObject.getTargetLanguageCode()) + "</targetLanguageCode>\n");

            // Base event fields follow the task fields. A null eventId produces an empty element,
            // just as a null task ID does above.
            xml.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            xml.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");

            if (eventObject.getSourceAccountId() != null)
                xml.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");

            if (eventObject.getTargetAccountId() != null)
                xml.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");

            xml.Append("</com.garnonex.model.event.platform.StartNeedTranslationCorrectionAssetTask>");
            return xml.ToString();
        }
    }
}
