/*
 * Event for an approved translation-correction task, holding the same four fields as
 * ApprovedAssetTask: task ID, review note, with-content flag and file extension. It moves between
 * objects and XML in two ways. parseNode and appendElements go through an XmlDocument. RanderToXML
 * builds a concatenated string that also carries eventId, createDate and the account IDs from the
 * base event.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace com.garnonex.model.Event.platform {
	public class ApprovedTranslationCorrectionAssetTask:AbsEvent {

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
		/// Hides the base validate with new, so this null-or-empty task-ID check applies only
		/// through an ApprovedTranslationCorrectionAssetTask reference. When the ID is present, the
		/// base result is returned.
		/// </summary>
		public new string validate() {
			if(assetTaskId==null || assetTaskId.Length==0) {
				return "Invalid asset task ID.";
			}
			return base.validate();
		}
	
		protected override void parseNode(XmlNode childNode)
		{
			// Names are compared after lowercasing both sides, and each match returns at once.
			// Unknown names fall through and are ignored.
			if(childNode.Name.ToLower()=="assetTaskId".ToLower()) {
				setAssetTaskId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="withContent".ToLower()) {
				// Only the text "false", in any casing, clears the flag. So "FALSE" gives false,
				// while "0" or an empty element gives true.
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
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.ApprovedTranslationCorrectionAssetTask";
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "reviewNote", getReviewNote());
			// Written as "True" or "False", which parseNode reads back because it lowercases the
			// text.
			appendElement(doc, root, "withContent", isWithContent().ToString());
			appendElement(doc, root, "fileExt", getFileExt());
		}

		/// <summary>
		/// Hand-built XML; the task's own string fields are escaped. Optional strings are left out when they are null, and
		/// assetTaskId, withContent, eventId and createDate are always present.
		/// </summary>
		public static string RanderToXML(ApprovedTranslationCorrectionAssetTask eventObject) {
			StringBuilder strbuf = new StringBuilder();
			strbuf.Append("<com.garnonex.model.event.platform.ApprovedTranslationCorrectionAssetTask>\n");
			// SecurityElement.Escape turns <, >, &, " and ' into XML entities, so a task ID such
			// as a&b is written as a&amp;b.
			strbuf.Append("  <assetTaskId>" + System.Security.SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
		
			if(eventObject.getReviewNote()!=null) {
				strbuf.Append("  <reviewNote>" + System.Security.SecurityElement.Escape(eventObject.getReviewNote()) + "</reviewNote>\n");
			}
			if(eventObject.isWithContent()) {
				strbuf.Append("  <withContent>true</withContent>\n");
			} else {
				strbuf.Append("  <withContent>false</withContent>\n");
			}
			if(eventObject.getFileExt()!=null) {
				strbuf.Append("  <fileExt>" + System.Security.SecurityElement.Escape(eventObject.getFileExt()) + "</fileExt>\n");
			}
			// eventId and createDate are always written. createDate is formatted with
			// xmlJavaDateTime, the same helper SubmitProject uses for its deadline.
			strbuf.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			strbuf.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
		
			if(eventObject.getSourceAccountId()!=null) {
				strbuf.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId()!=null) {
				strbuf.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}
			strbuf.Append("</com.garnonex.model.event.platform.ApprovedTranslationCorrectionAssetTask>");
			return strbuf.ToString();
		}
	}
}
