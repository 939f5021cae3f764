/*
 * An event submitting a translation-correction asset task, with the same three fields as a plain
 * task submission: id, native state and file extension. parseNode and appendElements connect the
 * fields to the XML tree handled by AbsEvent. RanderToXML builds the event text directly, writing
 * optional values only when non-null. validate insists on a task id.
 */
using System.Text;
using System.Xml;

using System;

namespace com.garnonex.model.Event.provider
{
    public class SubmitTranslationCorrectionAssetTask : AbsEvent
    {

        private string assetTaskId;
        private string nativeState;
        private string fileExt;


        public string getAssetTaskId()
        {
            return assetTaskId;
        }

        public string getFileExt()
        {
            return fileExt;
        }

        public string getNativeState()
        {
            return nativeState;
        }

        public void setAssetTaskId(string assetTaskId)
        {
            this.assetTaskId = assetTaskId;
        }

        public void setFileExt(string fileExt)
        {
            this.fileExt = fileExt;
        }

        public void setNativeState(string nativeState)
        {
            this.nativeState = nativeState;
        }

        public string validate()
        {
            // A null or empty id gives the fixed message. Any other id defers to base.validate.
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
            {
                return "Invalid asset task ID.";
            }
            return base.validate();
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.SubmitTranslationCorrectionAssetTask";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // The comparison is case-insensitive because both sides are lower-cased. Child
            // elements that match nothing are skipped.
            if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                    setAssetTaskId(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "nativeState".ToLower())
            {
                    setNativeState(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "fileExt".ToLower())
            {
                    setFileExt(childNode.InnerText);
            }
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            // Fields are appended as id, native state, then file extension.
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
            appendElement(doc, root, "nativeState", getNativeState());
            appendElement(doc, root, "fileExt", getFileExt());
        }

        public static string RanderToXML(SubmitTranslationCorrectionAssetTask eventObject)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<com.garnonex.model.event.provider.SubmitTranslationCorrectionAssetTask>\n");
            // The id line is always present, and a null id leaves the element empty.
            sb.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
            // Optional values appear only when non-null, and an empty string still produces an
            // empty element. Example: nativeState "done" with no fileExt adds only the nativeState
            // line here.
            if (eventObject.getNativeState() != null) {
                    sb.Append("  <nativeState>" + eventObject.getNativeState() + "</nativeState>\n");
            }
            if (eventObject.getFileExt() != null) {
                    sb.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
            }
            // eventId and createDate are always written, with createDate formatted by
            // AbsEvent.xmlJavaDateTime.
            sb.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
            sb.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            // Each account id is written only when it is non-null.
            if (eventObject.getSourceAccountId() != null) {
                    sb.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null) {
                    sb.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
            }

            // The root tag matches the string returned by getJavaTagName. No newline follows the
            // closing tag.
            sb.Append("</com.garnonex.model.event.provider.SubmitTranslationCorrectionAssetTask>");
            return sb.ToString();
        }
    }
}
