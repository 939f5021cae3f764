/*
 * An event asking for an asset task update, carrying only the task id. parseNode and
 * appendElements move that id between the event and the XML tree handled by AbsEvent. RanderToXML
 * writes the whole event, base fields included, as an indented string whose root tag is the name
 * getJavaTagName returns.
 */
using System.Text;
using System.Xml;

using System;

namespace com.garnonex.model.Event.provider
{
    public class AcceptNeedAssetTaskUpdate : AbsEvent
    {

        private string assetTaskId;


        public string getAssetTaskId()
        {
            return assetTaskId;
        }

        public void setAssetTaskId(string assetTaskId)
        {
            this.assetTaskId = assetTaskId;
        }

        public string validate()
        {
            // A null or empty id yields a fixed message. Any other value defers to base.validate.
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
            {
                return "Invalid asset task ID.";
            }
            return base.validate();
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.AcceptNeedAssetTaskUpdate";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // The comparison ignores case. Child elements with other names are ignored here.
            if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                setAssetTaskId(childNode.InnerText);
            }
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
        }

        public static string RanderToXML(AcceptNeedAssetTaskUpdate eventObject)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<com.garnonex.model.event.provider.AcceptNeedAssetTaskUpdate>\n");
            // The id is written escaped and always present, and it is empty when null.
            sb.Append("  <assetTaskId>" + System.Security.SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
            // eventId and createDate are always written. The account ids follow only when set, so
            // an event without them ends right after createDate.
            sb.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
            sb.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            if (eventObject.getSourceAccountId() != null) {
                    sb.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null) {
                    sb.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
            }

            sb.Append("</com.garnonex.model.event.provider.AcceptNeedAssetTaskUpdate>");
            return sb.ToString();
        }
    }
}
