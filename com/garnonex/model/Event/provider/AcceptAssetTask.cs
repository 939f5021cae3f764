/*
 * An event stating that an asset task was accepted, carrying the task id and an optional native
 * id. The parseNode and appendElements overrides move these two fields between the event and an
 * XML tree handled by AbsEvent. The static RanderToXML builds comparable XML by string
 * concatenation and adds the base event fields. validate checks the task id before deferring to
 * the base checks.
 */
using System.Security;
using System.Text;
using System.Xml;

using System;

namespace com.garnonex.model.Event.provider
{
    public class AcceptAssetTask : AbsEvent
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

        /// <summary>
        /// Returns a fixed message when the id is null or empty. Otherwise the result of
        /// base.validate is returned unchanged.
        /// </summary>
        public string validate()
        {
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
            {
                return "Invalid asset task ID.";
            }
            return base.validate();
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.AcceptAssetTask";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Both names are lower-cased before comparing, so <ASSETTASKID> also matches. Child
            // elements with other names are ignored.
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
            // Elements are appended in a fixed order: the task id, then the native id.
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
            appendElement(doc, root, "assetTaskNativeId", getAssetTaskNativeId());
        }

        public static string RanderToXML(AcceptAssetTask eventObject)
        {
            StringBuilder sb = new StringBuilder();
            // String values are escaped before they are concatenated. A null task id gives an
            // empty element.
            sb.Append("<com.garnonex.model.event.provider.AcceptAssetTask>\n");
            // Escape turns characters such as < and & into entity references, so "a&b" is written
            // as "a&amp;b".
            sb.Append("  <assetTaskId>" + SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
            if (eventObject.getAssetTaskNativeId() != null) {
                    sb.Append("  <assetTaskNativeId>" + SecurityElement.Escape(eventObject.getAssetTaskNativeId()) + "</assetTaskNativeId>\n");
            }
            // The event fields follow the task fields. createDate is formatted by
            // AbsEvent.xmlJavaDateTime.
            sb.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
            sb.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            // Each account id is written only when it is non-null.
            if (eventObject.getSourceAccountId() != null) {
                    sb.Append("  <sourceAccountId>" + SecurityElement.Escape(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null) {
                    sb.Append("  <targetAccountId>" + SecurityElement.Escape(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
            }

            sb.Append("</com.garnonex.model.event.provider.AcceptAssetTask>");
            return sb.ToString();
        }
    }
}
