/*
 * Models a cancel event for a support asset, carrying its id next to the base event fields.
 * parseNode fills the id from a child element, appendElements emits it through the inherited
 * helper, and RanderToXML renders the same data as indented text, adding the optional account ids
 * only when present.
 */
using System;
using System.Text;

namespace com.garnonex.model.Event.producer
{
	public class CancelSupportAsset : AbsEvent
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

			/// <summary>
			/// Gives back a message on the first failure; with a non-empty support asset id the
			/// result is whatever the base event's validation returns.
			/// </summary>
			public String validate()
			{
				if (supportAssetId == null || supportAssetId.Length == 0)
				{
					return "Invalid support asset ID.";
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.CancelSupportAsset";
			}

			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				// A case-insensitive name match; a child named SUPPORTASSETID is accepted the same
				// as supportAssetId.
				if (childNode.Name.ToLower() == ("supportAssetId".ToLower()))
				{
					setSupportAssetId(childNode.InnerText);
				}
			}


			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "supportAssetId", getSupportAssetId());
			}

		/// <summary>
		/// A null argument yields null rather than throwing; anything else is converted with
		/// ToString and escaped.
		/// </summary>
		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		public static String RanderToXML(CancelSupportAsset eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            // The root tag text is identical to getJavaTagName, so the DOM path and this text path
            // name the element the same way.
            buffer.Append("<com.garnonex.model.event.producer.CancelSupportAsset>\n");
            buffer.Append("  <supportAssetId>" + escapeXml(eventObject.getSupportAssetId()) + "</supportAssetId>\n");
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
            buffer.Append("</com.garnonex.model.event.producer.CancelSupportAsset>");

            return buffer.ToString();
		}
	}
}
