using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Notice that the platform cancelled one support asset.
    /// </summary>
    public class CanceledSupportAsset : AbsEvent
    {
        private string supportAssetId;

        public string getSupportAssetId() { return supportAssetId; }

        public void setSupportAssetId(string supportAssetId) { this.supportAssetId = supportAssetId; }

        protected override void parseNode(XmlNode childNode)
        {
            if (childNode.Name.ToLower() == "supportAssetId".ToLower()) setSupportAssetId(childNode.InnerText);
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.platform.CanceledSupportAsset";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "supportAssetId", getSupportAssetId());
        }

        public static string RanderToXML(CanceledSupportAsset eventObject)
        {
            return toXml(eventObject);
        }
    }
}
