/*
 * Event carrying one asset task ID, which appendElements writes as an assetTaskId child element
 * and parseNode reads back from it.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	public class AcknowledgeAssetTaskTranslation : AbsEvent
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

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
		}

		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.producer.AcknowledgeAssetTaskTranslation";
		}

		protected override void parseNode(XmlNode childNode)
		{
			// The element name is matched case-insensitively, and any other child is ignored,
			// leaving the ID unset.
			if(childNode.Name.ToLower().Equals("assetTaskId".ToLower()))
			{
				setAssetTaskId(childNode.InnerText);
			}
		}
	}
}
