/*
 * Event carrying one asset task id, converted through the AbsEvent hooks. parseNode takes the id
 * from a child element named assetTaskId in any case, getJavaTagName names the root element, and
 * appendElements writes the id back as its only child.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Notice that the platform rejected one asset task.
    /// </summary>
    public class RejectedAssetTask : AbsEvent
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

        protected override void parseNode(XmlNode childNode)
        {
            if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                setAssetTaskId(childNode.InnerText);
                return;
            }
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.RejectedAssetTask";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
        }

        /// <summary>
        /// Static shortcut giving the same result as the inherited toXml for this instance.
        /// </summary>
        public static String RanderToXML(RejectedAssetTask eventObject)
        {
            return toXml(eventObject);
        }
    }
}
