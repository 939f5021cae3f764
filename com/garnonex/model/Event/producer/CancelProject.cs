/*
 * Models a cancel-project event holding a single project id beside the base event fields. The id
 * is read by parseNode, written by appendElements into a DOM tree, and written again by
 * RanderToXML as hand-built text whose root tag matches getJavaTagName.
 */
using System;
using System.Text;

namespace com.garnonex.model.Event.producer
{
	public class CancelProject : AbsEvent
	{
			private String projectId;

			public String getProjectId()
			{
				return projectId;
			}

			public void setProjectId(String projectId)
			{
				this.projectId = projectId;
			}

			/// <summary>
			/// Empty and null project ids are both rejected with the same message; only a non-empty
			/// id reaches the base checks.
			/// </summary>
			public String validate()
			{
				if (projectId == null || projectId.Length == 0)
				{
					return "Invalid project ID.";
				}
				return base.validate();
			}

			protected override String getJavaTagName()
			{
				return "com.garnonex.model.event.producer.CancelProject";
			}

			protected override void parseNode(System.Xml.XmlNode childNode)
			{
				// Matching ignores case on both sides, so any casing of projectId sets the field
				// and every other child is skipped.
				if (childNode.Name.ToLower() == ("projectId".ToLower()))
				{
					setProjectId(childNode.InnerText);
				}
			}


			protected override void appendElements(System.Xml.XmlDocument doc, System.Xml.XmlElement root)
			{
				appendElement(doc, root, "projectId", getProjectId());
			}

		/// <summary>
		/// Values are escaped before being spliced into markup, so a project id such as a&amp;b is
		/// written as a&amp;amp;b and stays well-formed.
		/// </summary>
		private static String escapeXml(Object value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value.ToString());
		}

		public static String RanderToXML(CancelProject eventObject)
		{
            StringBuilder buffer = new StringBuilder();

            buffer.Append("<com.garnonex.model.event.producer.CancelProject>\n");
            buffer.Append("  <projectId>" + escapeXml(eventObject.getProjectId()) + "</projectId>\n");
            buffer.Append("  <eventId>" + escapeXml(eventObject.getEventId()) + "</eventId>\n");
            buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
            // The account ids are left out entirely when null, whereas projectId and eventId are
            // always written, as empty elements if null.
            if (eventObject.getSourceAccountId() != null)
            {
                buffer.Append("  <sourceAccountId>" + escapeXml(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
            }
            if (eventObject.getTargetAccountId() != null)
            {
                buffer.Append("  <targetAccountId>" + escapeXml(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
            }
            buffer.Append("</com.garnonex.model.event.producer.CancelProject>");

            return buffer.ToString();
		}
	}
}
