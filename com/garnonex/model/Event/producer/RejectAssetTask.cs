/*
 * Producer-side event rejecting an asset task, with task ID, review note, with-content flag and
 * file extension. parseNode and appendElements read and write these through an XmlDocument.
 * RanderToXML builds the same event as a string that also includes eventId, createDate and the
 * account IDs. validate checks the task ID before the base checks.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
namespace com.garnonex.model.Event.producer
{
	public class RejectAssetTask:AbsEvent {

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
		/// Hides the base validate with new, so it runs only through a RejectAssetTask reference. A
		/// null or empty task ID returns the message before the base checks run.
		/// </summary>
		public new string validate() {
			if(assetTaskId==null || assetTaskId.Length==0) {
				return "Invalid asset task ID.";
			}
			return base.validate();
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.producer.RejectAssetTask";
		}

		/// <summary>
		/// None of the branches return, so all four names are tested for every element. Each name
		/// can match at most one test, so at most one setter runs.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower()=="assetTaskId".ToLower()) {
				setAssetTaskId(childNode.InnerText);
			}
			if(childNode.Name.ToLower()=="reviewNote".ToLower()) {
				setReviewNote(childNode.InnerText);
			}
			if(childNode.Name.ToLower()=="withContent".ToLower()) {
				// Only "false" in any casing clears the flag; an empty element or any other text
				// sets it.
				setWithContent(!(childNode.InnerText.ToLower().Equals("false")));
			}
			if(childNode.Name.ToLower()=="fileExt".ToLower()) {
				setFileExt(childNode.InnerText);
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "reviewNote", getReviewNote());
			// bool.ToString gives "True" or "False", and the lowercase comparison in parseNode
			// reads either back.
			appendElement(doc, root, "withContent", isWithContent().ToString());
			appendElement(doc, root, "fileExt", getFileExt());
		}

		/// <summary>
		/// Builds the XML by hand from plain strings, escaping the task's own text values. assetTaskId,
		/// eventId, withContent and createDate are always written, and the other fields only when
		/// they are not null.
		/// </summary>
		public static string RanderToXML(RejectAssetTask eventObject) {
			StringBuilder strbuf = new StringBuilder();
			strbuf.Append("<com.garnonex.model.event.producer.RejectAssetTask>\n");
			// Escape of a null ID yields null, so a missing task ID is written as an empty
			// element.
			strbuf.Append("  <assetTaskId>" + SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
		
			if(eventObject.getReviewNote()!=null) {
				strbuf.Append("  <reviewNote>" + SecurityElement.Escape(eventObject.getReviewNote()) + "</reviewNote>\n");
			}
			// The flag is always written, in lowercase here.
			if(eventObject.isWithContent()) {
				strbuf.Append("  <withContent>true</withContent>\n");
			} else {
				strbuf.Append("  <withContent>false</withContent>\n");
			}
			if(eventObject.getFileExt()!=null) {
				strbuf.Append("  <fileExt>" + SecurityElement.Escape(eventObject.getFileExt()) + "</fileExt>\n");
			}
			strbuf.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			strbuf.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
		
			if(eventObject.getSourceAccountId()!=null) {
				strbuf.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId()!=null) {
				strbuf.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}
			strbuf.Append("</com.garnonex.model.event.producer.RejectAssetTask>");
			return strbuf.ToString();
		}
	}
	}
