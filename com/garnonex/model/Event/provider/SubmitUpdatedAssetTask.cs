/*
 * Event that submits an updated asset task, carrying the task ID and an optional file extension.
 * validate requires a non-empty task ID before the base checks. appendElements and parseNode move
 * both fields to and from same-named child elements. RanderToXML builds the text form separately
 * and appends the inherited event fields after the task fields.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.provider
{
	public class SubmitUpdatedAssetTask : AbsEvent
	{
		private String assetTaskId;
		private String fileExt;
		public String getAssetTaskId()
		{
			return assetTaskId;
		}
		public String getFileExt()
		{
			return fileExt;
		}

		public void setAssetTaskId(String assetTaskId)
		{
			this.assetTaskId = assetTaskId;
		}
		public void setFileExt(String fileExt)
		{
			this.fileExt = fileExt;
		}
		/// <summary>
		/// An empty string fails just like null; a non-empty ID passes on to the base checks, whose
		/// message, if any, is returned.
		/// </summary>
		public String validate()
		{
			if(assetTaskId == null || assetTaskId.Length == 0)
			{
				return "Invalid asset task ID.";
			}
			return base.validate();
		}

		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.provider.SubmitUpdatedAssetTask";
		}
		/// <summary>
		/// Names match case-insensitively and other children are ignored, so a missing fileExt
		/// element leaves the extension null.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower().Equals("assetTaskId".ToLower()))
			{
				setAssetTaskId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("fileExt".ToLower()))
			{
				setFileExt(childNode.InnerText);
			}
		}
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "fileExt", getFileExt());
		}

		/// <summary>
		/// Builds the Java-style XML by string concatenation; assetTaskId and fileExt are escaped; null
		/// optional fields are left out, but a null assetTaskId still writes an empty element.
		/// </summary>
		public static String RanderToXML(SubmitUpdatedAssetTask eventObject)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("<com.garnonex.model.event.provider.SubmitUpdatedAssetTask>\n");
			buffer.Append("  <assetTaskId>" + SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
			if(eventObject.getFileExt() != null)
			{
				buffer.Append("  <fileExt>" + SecurityElement.Escape(eventObject.getFileExt()) + "</fileExt>\n");
			}

			// AbsEvent
			buffer.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			// Inherited fields follow the task fields: eventId and createDate are always written,
			// the account IDs only when set, and none of them is escaped.
			buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
			if(eventObject.getSourceAccountId() != null)
			{
				buffer.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId() != null)
			{
				buffer.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}

			buffer.Append("</com.garnonex.model.event.provider.SubmitUpdatedAssetTask>");
			return buffer.ToString();
		}

	}
}
