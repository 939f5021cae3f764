/*
 * An event stating that a translation-correction asset task was accepted, with the task id and an
 * optional native id. parseNode and appendElements connect these fields to the XML tree handled by
 * AbsEvent. RanderToXML produces the whole event as a string and passes each string field it
 * writes, eventId included, through SecurityElement.Escape. validate requires a task id before
 * deferring to the base checks.
 */
using System.Security;
using System.Text;
using System.Xml;

using System;

namespace com.garnonex.model.Event.provider
{
    public class AcceptNeedTranslationCorrectionAssetTask : AbsEvent
    {

        private string assetTaskId;
        private string assetTaskNativeId;


        public string getAssetTaskId()
        {
            return assetTaskId;
        }

        public string getAssetTaskNativeId()
        {
            return assetTaskNativeId;
        }

        public void setAssetTaskId(string assetTaskId)
        {
            this.assetTaskId = assetTaskId;
        }

        public void setAssetTaskNativeId(string assetTaskNativeId)
        {
            this.assetTaskNativeId = assetTaskNativeId;
        }

        public string validate()
        {
            // Fails with a fixed message for a null or empty id. Otherwise the base result is
            // returned.
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
            {
                return "Invalid asset task ID.";
            }
            return base.validate();
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.AcceptNeedTranslationCorrectionAssetTask";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Names are matched case-insensitively by lower-casing both sides. Unrecognized child
            // elements are ignored.
            if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                setAssetTaskId(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "assetTaskNativeId".ToLower())
            {
                setAssetTaskNativeId(childNode.InnerText);
            }
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            // The task id is appended before the native id.
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
            appendElement(doc, root, "assetTaskNativeId", getAssetTaskNativeId());
        }

        public static string RanderToXML(AcceptNeedTranslationCorrectionAssetTask eventObject)
        {
            StringBuilder sb = new StringBuilder();
            // The hand-built output skips a null native id; values are XML-escaped.
            sb.Append("<com.garnonex.model.event.provider.AcceptNeedTranslationCorrectionAssetTask>\n");
            sb.Append("  <assetTaskId>" + SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
            if (eventObject.getAssetTaskNativeId() != null) {
                    sb.Append("  <assetTaskNativeId>" + SecurityElement.Escape(eventObject.getAssetTaskNativeId()) + "</assetTaskNativeId>\n");
            }
            // eventId is escaped too. Escape returns null for null input, and concatenating null
            // adds nothing, so a null id gives an empty element.
            sb.Append("  <eventId>" + SecurityElement.Escape(eventObject.getEventId()) + "</eventId>\n");
            // createDate always comes from AbsEvent.xmlJavaDateTime.
            sb.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            // Each account id is written only when it is non-null.
            if (eventObject.getSourceAccountId() != null) {
                    sb.Append("  <sourceAccountId>" + SecurityElement.Escape(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null) {
                    sb.Append("  <targetAccountId>" + SecurityElement.Escape(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
            }

            sb.Append("</com.garnonex.model.event.provider.AcceptNeedTranslationCorrectionAssetTask>");
            return sb.ToString();
        }
    }
}
