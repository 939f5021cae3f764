/*
 * Models the cancellation of an asset task as an event that carries only the task ID on top of the
 * base event fields. parseNode reads the ID from XML, validate checks it before deferring to the
 * base checks, and the event is written back either through appendElements, which feeds the base
 * class's document builder, or through the static RanderToXML, which builds the XML text by hand.
 */
using System;
using System.Text;
using System.Xml;
using com.garnonex.model.Event;

namespace com.garnonex.model.Event.platform
{
    public class CanceledAssetTask : AbsEvent
    {
        private String assetTaskId;

        public String getAssetTaskId()
        {
            return assetTaskId;
        }

        public void setAssetTaskId(String assetTaskId)
        {
            this.assetTaskId = assetTaskId;
        }

        /// <summary>
        /// Returns an error message, or the base class's result when the ID is present. An empty
        /// string fails the check just as null does.
        /// </summary>
        public String validate()
        {
            if (this.assetTaskId == null || this.assetTaskId.Length == 0)
                return "Invalid asset task ID.";

            return base.validate();
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Both sides are lowercased before they are compared, so "ASSETTASKID" matches too.
            // Any other child element is silently ignored.
            if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                this.setAssetTaskId(childNode.InnerText);
                return;
            }
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.CanceledAssetTask";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "assetTaskId", this.getAssetTaskId());
        }

        private static String escapeXml(Object value)
        {
            // Escapes characters such as < and & in the value's string form. A null value stays
            // null.
            return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// A null task ID still produces an element, because concatenating null in C# yields "" and
        /// gives &lt;assetTaskId&gt;&lt;/assetTaskId&gt;. The two account IDs, by contrast, are
        /// left out when null.
        /// </summary>
        public static String RanderToXML(CanceledAssetTask eventObject)
        {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<com.garnonex.model.event.platform.CanceledAssetTask>\n");
            xml.Append("  <assetTaskId>" + escapeXml(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
            xml.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            xml.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");

            if (eventObject.getSourceAccountId() != null)
                xml.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");

            if (eventObject.getTargetAccountId() != null)
                xml.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");

            xml.Append("</com.garnonex.model.event.platform.CanceledAssetTask>");
            return xml.ToString();
        }
    }
}
