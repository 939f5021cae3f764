using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Notice that the platform rejected one asset task.
    /// </summary>
    public class RejectedAssetTask : AbsEvent
    {
        private string assetTaskId;

        public string getAssetTaskId() { return assetTaskId; }

        public void setAssetTaskId(string assetTaskId) { this.assetTaskId = assetTaskId; }

        protected override void parseNode(XmlNode childNode)
        {
            if (childNode.Name.ToLower() == "assetTaskId".ToLower()) setAssetTaskId(childNode.InnerText);
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.platform.RejectedAssetTask";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
        }

        public static string RanderToXML(RejectedAssetTask eventObject)
        {
            return toXml(eventObject);
        }
    }
}
