/*
 * An event accepting an update of a TM asset, carrying the update's id and the id of a related
 * asset task. parseNode and appendElements move both fields between the event and the XML tree
 * handled by AbsEvent. RanderToXML writes the event as a string, with the related task id and the
 * account ids appearing only when set.
 */
using System.Text;
using System.Xml;

using System;

namespace com.garnonex.model.Event.provider
{
    public class AcceptUpdateTMAsset : AbsEvent
    {

        private string updateTMAssetId;
        private string relatedAssetTaskId;


        public string getUpdateTMAssetId()
        {
            return updateTMAssetId;
        }

        public string getRelatedAssetTaskId()
        {
            return relatedAssetTaskId;
        }

        public void setUpdateTMAssetId(string updateTMAssetId)
        {
            this.updateTMAssetId = updateTMAssetId;
        }

        public void setRelatedAssetTaskId(string relatedAssetTaskId)
        {
            this.relatedAssetTaskId = relatedAssetTaskId;
        }

        public string validate()
        {
            // Only updateTMAssetId is checked, and relatedAssetTaskId may stay null. A null or
            // empty id yields the fixed message, and anything else defers to base.validate.
            if (this.updateTMAssetId == null || this.updateTMAssetId.Length == 0)
            {
                return "Invalid asset task ID.";
            }
            return base.validate();
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.AcceptUpdateTMAsset";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Both names are lower-cased before comparing. Child elements with other names are
            // ignored.
            if (childNode.Name.ToLower() == "updateTMAssetId".ToLower())
            {
                setUpdateTMAssetId(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "relatedAssetTaskId".ToLower())
            {
                setRelatedAssetTaskId(childNode.InnerText);
            }
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            // The update id is appended first, then the related task id.
            appendElement(doc, root, "updateTMAssetId", getUpdateTMAssetId());
            appendElement(doc, root, "relatedAssetTaskId", getRelatedAssetTaskId());
        }

        public static string RanderToXML(AcceptUpdateTMAsset eventObject)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<com.garnonex.model.event.provider.AcceptUpdateTMAsset>\n");
            // Example: with updateTMAssetId "U1" and no related task or account ids, the output is
            // the root element holding updateTMAssetId, eventId and createDate. Each of these sits
            // on its own line, indented by two spaces.
            sb.Append("  <updateTMAssetId>" + eventObject.getUpdateTMAssetId() + "</updateTMAssetId>\n");
            // The related task id is written only when it is non-null. An empty string still gives
            // an empty element.
            if (eventObject.getRelatedAssetTaskId() != null) {
                    sb.Append("  <relatedAssetTaskId>" + eventObject.getRelatedAssetTaskId() + "</relatedAssetTaskId>\n");
            }
            sb.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
            sb.Append("  <createDate>" + AbsEvent.xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            if (eventObject.getSourceAccountId() != null) {
                    sb.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null) {
                    sb.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
            }

            // The closing tag has no trailing newline.
            sb.Append("</com.garnonex.model.event.provider.AcceptUpdateTMAsset>");
            return sb.ToString();
        }
    }
}
