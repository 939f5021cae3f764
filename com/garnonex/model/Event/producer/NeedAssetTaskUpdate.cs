/*
 * Models an event asking for an update to one asset task, identified by its id, on top of the base
 * event fields. parseNode and appendElements move the id between XML and the object, and
 * RanderToXML produces a text rendering with the same root tag as getJavaTagName.
 */
using System;
using System.Text;

namespace com.garnonex.model.Event.producer
{
	public class NeedAssetTaskUpdate : AbsEvent
	{
			private String assetTaskId;

			public string getAssetTaskId()
			{
				return assetTaskId;
			}

			public void setAssetTaskId(String assetTaskId)
			{
				this.assetTaskId = assetTaskId;
			}

			/// <summary>
			/// An empty string counts as invalid just as null does; a non-empty id hands the
			/// decision to the base event's validation.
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
				return "com.garnonex.model.event.producer.NeedAssetTaskUpdate";
			}

			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				// Lower-casing both sides makes the element name match case-insensitively; no
				// other child sets anything here.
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
		/// Keeps characters such as &lt; and &amp; from breaking the markup built below; null
		/// passes through unchanged.
		/// </summary>
		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		public static String RanderToXML(NeedAssetTaskUpdate eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.NeedAssetTaskUpdate>\n");
            // The task id is written unconditionally, producing <assetTaskId></assetTaskId> when
            // it is null, while the two account ids are written only when non-null.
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
            buffer.Append("</com.garnonex.model.event.producer.NeedAssetTaskUpdate>");

            return buffer.ToString();
		}
	}
}
