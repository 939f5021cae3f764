/*
 * Event that approves an asset task, holding the task ID, an optional review note, a content flag
 * and a file extension. appendElements and parseNode map these fields to and from child elements
 * of the same names. validate requires a non-empty task ID before deferring to the base checks.
 * RanderToXML is a separate static path that builds the XML as text and adds the inherited event
 * fields after the task fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	public class ApproveAssetTask : AbsEvent
	{
		private String assetTaskId;
		private String reviewNote;
		private bool withContent;
		private String fileExt;
		public String getAssetTaskId()
		{
			return assetTaskId;
		}
		public String getFileExt()
		{
			return fileExt;
		}
		public String getReviewNote()
		{
			return reviewNote;
		}
		public bool isWithContent()
		{
			return withContent;
		}

		public void setAssetTaskId(String assetTaskId)
		{
			this.assetTaskId = assetTaskId;
		}
		public void setFileExt(String fileExt)
		{
			this.fileExt = fileExt;
		}
		public void setReviewNote(String reviewNote)
		{
			this.reviewNote = reviewNote;
		}
		public void setWithContent(bool withContent)
		{
			this.withContent = withContent;
		}

		/// <summary>
		/// An empty string fails just like null; a non-empty ID falls through to the base checks,
		/// whose result is returned unchanged.
		/// </summary>
		public String validate()
		{
			if(assetTaskId == null || assetTaskId.Length == 0)
			{
				return "Invalid asset task ID.";
			}
			return base.validate();
		}
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "reviewNote", getReviewNote());
			// bool.ToString() writes "True" or "False"; parseNode accepts either because it
			// lowercases the text before comparing.
			appendElement(doc, root, "withContent", isWithContent().ToString());
			appendElement(doc, root, "fileExt", getFileExt());
		}

		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.producer.ApproveAssetTask";
		}
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower().Equals("assetTaskId".ToLower()))
			{
				setAssetTaskId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("reviewNote".ToLower()))
			{
				setReviewNote(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("withContent".ToLower()))
			{
				// Only the text "false", in any case, turns the flag off; anything else, including
				// an empty element or "no", turns it on.
				setWithContent(childNode.InnerText.ToLower().Equals("false") ? false : true);
			}
			else if(childNode.Name.ToLower().Equals("fileExt".ToLower()))
			{
				setFileExt(childNode.InnerText);
			}
		}

		/// <summary>
		/// Output uses two-space indents and newline endings. Only reviewNote is escaped, and a
		/// null assetTaskId still yields an empty element because string concatenation treats null
		/// as empty. withContent is always written in lowercase.
		/// </summary>
		public static String RanderToXML(ApproveAssetTask eventObject)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("<com.garnonex.model.event.producer.ApproveAssetTask>\n");
			buffer.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
			if(eventObject.getReviewNote() != null)
			{
				buffer.Append("  <reviewNote>" + System.Security.SecurityElement.Escape(eventObject.getReviewNote()) + "</reviewNote>\n");
			}
			if(eventObject.isWithContent())
			{
				buffer.Append("  <withContent>true</withContent>\n");
			}
			else
			{
				buffer.Append("  <withContent>false</withContent>\n");
			}
			if(eventObject.getFileExt() != null)
			{
				buffer.Append("  <fileExt>" + eventObject.getFileExt() + "</fileExt>\n");
			}

			// AbsEvent
			buffer.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			buffer.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
			if(eventObject.getSourceAccountId() != null)
			{
				buffer.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId() != null)
			{
				buffer.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}

			buffer.Append("</com.garnonex.model.event.producer.ApproveAssetTask>");
			return buffer.ToString();
		}

	}
}
