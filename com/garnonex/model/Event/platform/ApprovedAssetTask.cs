/*
 * Event holding an approved asset task's ID, a review note, a with-content flag and a file
 * extension, which can be read from and written to XML. parseNode and appendElements work through
 * an XmlDocument. RanderToXML builds the same event as text by string concatenation and adds the
 * base event fields eventId, createDate and the two account IDs. validate checks the task ID
 * before it defers to the base checks.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.platform {
	public class ApprovedAssetTask:AbsEvent {

		private string assetTaskId;
		private string reviewNote;
		private bool withContent;
		private string fileExt;


		public string getAssetTaskId() {
			return assetTaskId;
		}

		public string getFileExt() {
			return fileExt;
		}


		public string getReviewNote() {
			return reviewNote;
		}

		public bool isWithContent() {
			return withContent;
		}

		public void setAssetTaskId(string assetTaskId) {
			this.assetTaskId = assetTaskId;
		}

		public void setFileExt(string fileExt) {
			this.fileExt = fileExt;
		}


		public void setReviewNote(string reviewNote) {
			this.reviewNote = reviewNote;
		}

		public void setWithContent(bool withContent) {
			this.withContent = withContent;
		}

		/// <summary>
		/// Declared with new, so it hides rather than overrides the base validate: the task-ID
		/// check runs only when the call is made through an ApprovedAssetTask reference. A null or
		/// empty ID returns the message before any base check runs.
		/// </summary>
		public new string validate() {
			if(assetTaskId==null || assetTaskId.Length==0) {
				return "Invalid asset task ID.";
			}
			return base.validate();
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.ApprovedAssetTask";
		}

		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower()=="assetTaskId".ToLower()) {
				setAssetTaskId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="withContent".ToLower()) {
				// Any text other than "false" in any casing sets true. So "False" gives false, but
				// an empty element or "no" gives true.
				setWithContent(!(childNode.InnerText.ToLower().Equals("false")));
				return;
			}
			if(childNode.Name.ToLower()=="fileExt".ToLower()) {
				setFileExt(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="reviewNote".ToLower()) {
				setReviewNote(childNode.InnerText);
				return;
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "reviewNote", getReviewNote());
			// bool.ToString writes "True" or "False"; parseNode lowercases the text before
			// comparing, so either value reads back correctly.
			appendElement(doc, root, "withContent", isWithContent().ToString());
			appendElement(doc, root, "fileExt", getFileExt());
		}

		/// <summary>
		/// Hand-built XML; reviewNote and fileExt are escaped. A null assetTaskId is written as an empty element, and
		/// null optional fields are left out.
		/// </summary>
		public static string RanderToXML(ApprovedAssetTask eventObject) {
			StringBuilder strbuf = new StringBuilder();
			strbuf.Append("<com.garnonex.model.event.platform.ApprovedAssetTask>\n");
			strbuf.Append("  <assetTaskId>" + eventObject.getAssetTaskId() + "</assetTaskId>\n");
		
			if(eventObject.getReviewNote()!=null) {
				strbuf.Append("  <reviewNote>" + System.Security.SecurityElement.Escape(eventObject.getReviewNote()) + "</reviewNote>\n");
			}
			// The flag is written in lowercase here, unlike in appendElements, and the element is
			// present whatever the flag's value.
			if(eventObject.isWithContent()) {
				strbuf.Append("  <withContent>true</withContent>\n");
			} else {
				strbuf.Append("  <withContent>false</withContent>\n");
			}
			if(eventObject.getFileExt()!=null) {
				strbuf.Append("  <fileExt>" + System.Security.SecurityElement.Escape(eventObject.getFileExt()) + "</fileExt>\n");
			}
			strbuf.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			strbuf.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
		
			if(eventObject.getSourceAccountId()!=null) {
				strbuf.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId()!=null) {
				strbuf.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}
			strbuf.Append("</com.garnonex.model.event.platform.ApprovedAssetTask>");
			return strbuf.ToString();
		}
	}
}
