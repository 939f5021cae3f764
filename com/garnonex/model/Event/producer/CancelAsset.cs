/*
 * Models a cancel-asset event that carries one asset id on top of the fields the base event holds,
 * and moves it to and from XML. parseNode reads the assetId child and appendElements writes it
 * through the inherited DOM helper, while RanderToXML builds the same element set as text by
 * string concatenation, escaping each value first.
 */
using System;
using System.Text;

namespace com.garnonex.model.Event.producer
{
	public class CancelAsset : AbsEvent
	{
			private String assetId;

			public String getAssetId()
			{
				return assetId;
			}

			public void setAssetId(String assetId)
			{
				this.assetId = assetId;
			}

			/// <summary>
			/// Returns the first failure message it finds: the asset id is checked for null or
			/// empty before the base event's own checks run.
			/// </summary>
			public String validate()
			{
				if (assetId == null || assetId.Length == 0)
				{
					return "Invalid asset ID.";
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.CancelAsset";
			}

			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				// Both names are lower-cased before comparing, so <AssetId> and <assetid> match
				// alike; any other child name falls through and is ignored here.
				if (childNode.Name.ToLower() == ("assetId".ToLower()))
				{
					setAssetId(childNode.InnerText);
				}
			}


			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "assetId", getAssetId());
			}

		/// <summary>
		/// SecurityElement.Escape turns &lt;, &gt;, &amp;, " and ' into entity references; null
		/// stays null, and C# concatenation treats null as empty, so a missing id renders as an
		/// empty element.
		/// </summary>
		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		public static String RanderToXML(CancelAsset eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.CancelAsset>\n");
            buffer.Append("  <assetId>" + escapeXml(eventObject.getAssetId()) + "</assetId>\n");
            buffer.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            if (eventObject.getSourceAccountId() != null)
            {
                buffer.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null)
            {
                buffer.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
            }
            buffer.Append("</com.garnonex.model.event.producer.CancelAsset>");

            return buffer.ToString();
		}
	}
}
