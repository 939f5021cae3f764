/*
 * One event type that carries a single support asset id between XML and object. It fills in three
 * AbsEvent hooks: parseNode reads a child element into the field, getJavaTagName names the root
 * element, and appendElements writes the field back as a child.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Notice that the platform cancelled one support asset.
    /// </summary>
    public class CanceledSupportAsset : AbsEvent
    {
        private String supportAssetId;

        public String getSupportAssetId()
        {
            return supportAssetId;
        }

        public void setSupportAssetId(String supportAssetId)
        {
            this.supportAssetId = supportAssetId;
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Both sides are lowered, so the element name matches in any case; any other element
            // is ignored.
            if (childNode.Name.ToLower() == "supportAssetId".ToLower())
            {
                setSupportAssetId(childNode.InnerText);
                return;
            }
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.CanceledSupportAsset";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "supportAssetId", getSupportAssetId());
        }

        public static String RanderToXML(CanceledSupportAsset eventObject)
        {
            return toXml(eventObject);
        }
    }
}
