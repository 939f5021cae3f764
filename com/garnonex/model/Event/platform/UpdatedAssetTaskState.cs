/*
 * Reports a new state for an asset task as it arrives from an external system. It carries the
 * task, project and asset IDs, a native state string, a translation percentage, an ETA and notes.
 * parseNode fills fields from XML child elements, converting the ETA and the percentage from text.
 * validate requires the task ID and the native state. The event is written back either through
 * appendElements for the base document builder or through the static RanderToXML, which omits null
 * strings but always emits the percentage and the ETA.
 */
using System;
using System.Text;
using System.Xml;
using com.garnonex.model.Event;
using com.garnonex.model.enm;

namespace com.garnonex.model.Event.platform
{
    public class UpdatedAssetTaskState : AbsEvent
    {
        private String assetTaskId;
        private String projectId;
        private String assetId;
        private String assetNativeId;
        private String nativeState;
        /// <summary>
        /// An int that defaults to 0 and is stored exactly as parsed. No range is enforced, so
        /// values outside 0–100 pass through unchanged.
        /// </summary>
        private int translationPercentage;
        /// <summary>
        /// A value type, so it holds DateTime.MinValue unless an eta element was parsed or setEta
        /// was called. Both writers emit it regardless.
        /// </summary>
        private DateTime eta;
        private String notes;

        public String getAssetId()
        {
            return assetId;
        }

        public String getAssetNativeId()
        {
            return assetNativeId;
        }

        public String getAssetTaskId()
        {
            return assetTaskId;
        }

        public int getTranslationPercentage()
        {
            return translationPercentage;
        }

        public void setTranslationPercentage(int translationPercentage)
        {
            this.translationPercentage = translationPercentage;
        }

        public DateTime getEta()
        {
            return eta;
        }

        public String getNativeState()
        {
            return nativeState;
        }

        public String getNotes()
        {
            return notes;
        }

        public String getProjectId()
        {
            return projectId;
        }

        public void setAssetId(String assetId)
        {
            this.assetId = assetId;
        }

        public void setAssetNativeId(String assetNativeId)
        {
            this.assetNativeId = assetNativeId;
        }

        public void setAssetTaskId(String assetTaskId)
        {
            this.assetTaskId = assetTaskId;
        }

        public void setEta(DateTime eta)
        {
            this.eta = eta;
        }

        public void setNativeState(String nativeState)
        {
            this.nativeState = nativeState;
        }

        public void setNotes(String notes)
        {
            this.notes = notes;
        }

        public void setProjectId(String projectId)
        {
            this.projectId = projectId;
        }

        /// <summary>
        /// Returns the message for the first missing required field, or the base result. The
        /// percentage, ETA and other IDs are not checked, so a state update with only a task ID and
        /// a native state passes.
        /// </summary>
        public String validate()
        {
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
                return "Invalid asset task ID.";

            if (this.nativeState == null || this.nativeState.Length == 0)
                return "Invalid native state.";

            return base.validate();
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.UpdatedAssetTaskState";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Tag names are lowercased on both sides before comparing. The first match stores its
            // value and returns, and unknown elements are skipped.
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
            if (childNode.Name.ToLower() == "assetId".ToLower())
            {
                this.setAssetId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "assetNativeId".ToLower())
            {
                this.setAssetNativeId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "nativeState".ToLower())
            {
                this.setNativeState(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "eta".ToLower())
            {
                // The ETA text is converted with the base class's dateTimeFromJavaXml. The writers
                // produce it with xmlJavaDateTime.
                this.setEta(dateTimeFromJavaXml(childNode.InnerText));
                return;
            }
            if (childNode.Name.ToLower() == "notes".ToLower())
            {
                this.setNotes(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "translationPercentage".ToLower())
            {
                // int.Parse throws on non-numeric or out-of-range text, for example "75%", and
                // that exception escapes parseNode. "75" is stored as 75.
                this.setTranslationPercentage(int.Parse(childNode.InnerText));
                return;
            }
        }


        /// <summary>
        /// Writes all eight fields, nulls included. The percentage is converted to its decimal text
        /// and the ETA is formatted before being passed as strings.
        /// </summary>
        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
            appendElement(doc, root, "projectId", this.getProjectId());
            appendElement(doc, root, "assetId", this.getAssetId());
            appendElement(doc, root, "assetNativeId", this.getAssetNativeId());
            appendElement(doc, root, "nativeState", this.getNativeState());
            appendElement(doc, root, "translationPercentage", this.getTranslationPercentage().ToString());
            appendElement(doc, root, "eta", xmlJavaDateTime(this.getEta()));
            appendElement(doc, root, "notes", this.getNotes());
        }

        private static String escapeXml(Object value)
        {
            // Escapes XML special characters in the value's text; null stays null.
            return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// The task ID, percentage, ETA, eventId and createDate are written unconditionally. Other
        /// strings appear only when non-null, so a missing native state drops its element even
        /// though validate requires it.
        /// </summary>
        public static String RanderToXML(UpdatedAssetTaskState eventObject)
        {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<com.garnonex.model.event.platform.UpdatedAssetTaskState>\n");
            // A null task ID still yields an element, left empty because concatenation treats null
            // as "".
            xml.Append("  <assetTaskId>" + escapeXml(eventObject.getAssetTaskId()) + "</assetTaskId>\n");

            if (eventObject.getProjectId() != null)
                xml.Append("  <projectId>" + escapeXml(eventObject.getProjectId()) + "</projectId>\n");

            if (eventObject.getAssetId() != null)
                xml.Append("  <assetId>" + escapeXml(eventObject.getAssetId()) + "</assetId>\n");

            if (eventObject.getAssetNativeId() != null)
                xml.Append("  <assetNativeId>" + escapeXml(eventObject.getAssetNativeId()) + "</assetNativeId>\n");

            if (eventObject.getNativeState() != null)
                xml.Append("  <nativeState>" + escapeXml(eventObject.getNativeState()) + "</nativeState>\n");

            // A number needs no escaping. An unset percentage appears as 0.
            xml.Append("  <translationPercentage>" + eventObject.getTranslationPercentage().ToString() + "</translationPercentage>\n");
            xml.Append("  <eta>" + xmlJavaDateTime(eventObject.getEta()) + "</eta>\n");

            if (eventObject.getNotes() != null)
                xml.Append("  <notes>" + escapeXml(eventObject.getNotes()) + "</notes>\n");

            // The base event fields follow the task fields, and the optional account IDs close the
            // element.
            xml.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            xml.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");

            if (eventObject.getSourceAccountId() != null)
                xml.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");

            if (eventObject.getTargetAccountId() != null)
                xml.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");

            xml.Append("</com.garnonex.model.event.platform.UpdatedAssetTaskState>");
            return xml.ToString();
        }
    }
}
