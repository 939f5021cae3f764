/*
 * An event submitting an asset task, carrying the task id, a native state and a file extension.
 * parseNode and appendElements move these fields between the event and the XML tree handled by
 * AbsEvent. The static RanderToXML builds the event as an indented string with the base event
 * fields appended. validate requires the task id before deferring to the base checks.
 */
using System.Text;
using System.Xml;

using System;

namespace com.garnonex.model.Event.provider
{
    public class SubmitAssetTask : AbsEvent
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
            // Returns a fixed message for a null or empty id. Otherwise the base result is
            // returned.
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
            {
                    return "Invalid asset task ID.";
            }
            return base.validate();
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.SubmitAssetTask";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Each name is matched after lower-casing both sides. Unknown child elements are
            // ignored.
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
            // The fields are appended in the order id, native state, file extension.
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
            appendElement(doc, root, "nativeState", getNativeState());
            appendElement(doc, root, "fileExt", getFileExt());
        }

        public static string RanderToXML(SubmitAssetTask eventObject)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<com.garnonex.model.event.provider.SubmitAssetTask>\n");
            // The id element is always written. Concatenating null adds nothing, so a null id
            // gives an empty element.
            sb.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
            // nativeState and fileExt are written only when non-null. Example: id "T1", fileExt
            // "xml" and no nativeState produce assetTaskId, fileExt, eventId and createDate lines.
            if (eventObject.getNativeState() != null) {
                    sb.Append("  <nativeState>" + eventObject.getNativeState() + "</nativeState>\n");
            }
            if (eventObject.getFileExt() != null) {
                    sb.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
            }
            // The event id and createDate always follow the task fields. createDate goes through
            // AbsEvent.xmlJavaDateTime.
            sb.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
            sb.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            // Each account id appears only when it is set.
            if (eventObject.getSourceAccountId() != null) {
                    sb.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null) {
                    sb.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
            }

            sb.Append("</com.garnonex.model.event.provider.SubmitAssetTask>");
            return sb.ToString();
        }
    }
}
