/*
 * Models an event reporting that an updated asset task was received, carrying only its task id
 * beside the base fields. parseNode and appendElements carry the id between XML and the object,
 * and RanderToXML gives the same data as text under the getJavaTagName root.
 */
using System;
using System.Text;

namespace com.garnonex.model.Event.producer
{
	public class ReceivedUpdatedAssetTask : AbsEvent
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
			/// Either a null or a zero-length task id produces the failure message; otherwise the
			/// outcome is the base event's.
			/// </summary>
			public String validate()
			{
				if (assetTaskId == null || assetTaskId.Length == 0)
				{
					return "Invalid asset task ID.";
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.ReceivedUpdatedAssetTask";
			}

			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				// Names are compared after lower-casing both sides, so the element may appear in
				// any casing.
				if (childNode.Name.ToLower() == ("assetTaskId".ToLower()))
				{
					setAssetTaskId(childNode.InnerText);
				}
			}


			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "assetTaskId", getAssetTaskId());
			}

		/// <summary>
		/// Null gives null; other values are escaped so characters like &amp; and &lt; cannot end
		/// an element early.
		/// </summary>
		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		public static String RanderToXML(ReceivedUpdatedAssetTask eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.ReceivedUpdatedAssetTask>\n");
            // The task id and event id are always written, empty when null; only the account ids
            // are conditional.
            buffer.Append("  <assetTaskId>" + escapeXml(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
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
            buffer.Append("</com.garnonex.model.event.producer.ReceivedUpdatedAssetTask>");

            return buffer.ToString();
		}
	}
}
