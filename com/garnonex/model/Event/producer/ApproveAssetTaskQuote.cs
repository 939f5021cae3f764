/*
 * Event that approves an asset task quote, holding the task ID and an approval note.
 * appendElements writes both as child elements, and parseNode reads them back by case-insensitive
 * name, ignoring any other child.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.producer
{
	public class ApproveAssetTaskQuote : AbsEvent
	{
		private String assetTaskId;
		private String approvalNote;
		public String getApprovalNote()
		{
			return approvalNote;
		}

		public void setApprovalNote(String approvalNote)
		{
			this.approvalNote = approvalNote;
		}
		public String getAssetTaskId()
		{
			return assetTaskId;
		}

		public void setAssetTaskId(String assetTaskId)
		{
			this.assetTaskId = assetTaskId;
		}

		protected override String getJavaTagName()
		{
			return "com.garnonex.model.event.producer.ApproveAssetTaskQuote";
		}

		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower().Equals("assetTaskId".ToLower()))
			{
				setAssetTaskId(childNode.InnerText);
			}
			else if(childNode.Name.ToLower().Equals("approvalNote".ToLower()))
			{
				setApprovalNote(childNode.InnerText);
			}
		}
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			// The element order here is the task ID, then the note; parseNode dispatches on each
			// element's name, so it does not depend on that order.
			appendElement(doc, root, "approvalNote", getApprovalNote());
		}
	}
}
