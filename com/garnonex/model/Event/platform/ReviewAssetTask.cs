/*
 * Event asking for review of an asset task, carrying asset ID, native asset ID, task ID, target
 * language code and file extension. validate requires the task ID, the asset ID and the target
 * language code, in that order, before the base checks. parseNode and appendElements convert
 * through an XmlDocument. RanderToXML builds the same data as an escaped string and adds eventId,
 * createDate and the account IDs.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Security;
using System;

namespace com.garnonex.model.Event.platform {

	public class ReviewAssetTask:AbsEvent {

		private string assetId;
		private string assetNativeId;
		private string assetTaskId;
		private string targetLanguageCode;
		private string fileExt;
	
		public string getAssetId() {
			return assetId;
		}

		public string getAssetNativeId() {
			return assetNativeId;
		}

		public string getAssetTaskId() {
			return assetTaskId;
		}

		public string getFileExt() {
			return fileExt;
		}

		public string getTargetLanguageCode() {
			return targetLanguageCode;
		}

		public void setAssetId(string assetId) {
			this.assetId = assetId;
		}

		public void setAssetNativeId(string assetNativeId) {
			this.assetNativeId = assetNativeId;
		}

		public void setAssetTaskId(string assetTaskId) {
			this.assetTaskId = assetTaskId;
		}

		public void setFileExt(string fileExt) {
			this.fileExt = fileExt;
		}

		public void setTargetLanguageCode(string targetLanguageCode) {
			this.targetLanguageCode = targetLanguageCode;
		}

		/// <summary>
		/// Declared with new, so these checks run only through a ReviewAssetTask reference. The
		/// first failure wins: with both the task ID and the asset ID empty, the message is about
		/// the task ID.
		/// </summary>
		public new string validate() {
			if(assetTaskId==null || assetTaskId.Length==0) {
				return "Invalid asset task ID.";
			}
			if(assetId==null || assetId.Length==0) {
				return "Invalid asset ID.";
			}
			if(targetLanguageCode==null || targetLanguageCode.Length==0) {
				return "Invalid target language code.";
			}
			return base.validate();
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.ReviewAssetTask";
		}

		/// <summary>
		/// Names are matched after lowercasing both sides, and each match returns. Unknown names
		/// are ignored and never reach the base class.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower()=="assetId".ToLower()) {
				setAssetId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="assetNativeId".ToLower()) {
				setAssetNativeId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="assetTaskId".ToLower()) {
				setAssetTaskId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="targetLanguageCode".ToLower()) {
				setTargetLanguageCode(childNode.InnerText);
				return;
			}
			
			if(childNode.Name.ToLower()=="fileExt".ToLower()) {
				setFileExt(childNode.InnerText);
				return;
			}
		}

		/// <summary>
		/// All five fields are written in declaration order, whatever their values.
		/// </summary>
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetId", getAssetId());
			appendElement(doc, root, "assetNativeId", getAssetNativeId());
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "targetLanguageCode", getTargetLanguageCode());
			appendElement(doc, root, "fileExt", getFileExt());
		}

		/// <summary>
		/// Hand-built XML with escaped field values. assetId is always written, even when null, while the
		/// other asset fields are left out when null. The order here differs from appendElements
		/// only in that the base fields come last.
		/// </summary>
		public static string RanderToXML(ReviewAssetTask eventObject) {
			StringBuilder strbuf = new StringBuilder();
			strbuf.Append("<com.garnonex.model.event.platform.ReviewAssetTask>\n");
			// SecurityElement.Escape returns null for a null value, and concatenating null adds
			// nothing, which is how a null assetId becomes an empty element.
			strbuf.Append("  <assetId>" + SecurityElement.Escape(eventObject.getAssetId()) + "</assetId>\n");
		
			// Each optional field below is tested only for null, so an empty string still produces
			// an element with no text.
			if(eventObject.getAssetNativeId()!=null) {
				strbuf.Append("  <assetNativeId>" + SecurityElement.Escape(eventObject.getAssetNativeId()) + "</assetNativeId>\n");
			}
			if(eventObject.getAssetTaskId()!=null) {
				strbuf.Append("  <assetTaskId>" + SecurityElement.Escape(eventObject.getAssetTaskId()) + "</assetTaskId>\n");
			}
			if(eventObject.getTargetLanguageCode()!=null) {
				strbuf.Append("  <targetLanguageCode>" + SecurityElement.Escape(eventObject.getTargetLanguageCode()) + "</targetLanguageCode>\n");
			}
			if(eventObject.getFileExt()!=null) {
				strbuf.Append("  <fileExt>" + SecurityElement.Escape(eventObject.getFileExt()) + "</fileExt>\n");
			}
			// eventId and createDate are always present, and the createDate text comes from
			// xmlJavaDateTime.
			strbuf.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			strbuf.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
		
			if(eventObject.getSourceAccountId()!=null) {
				// The account IDs are escaped here, so a value containing < is written as &lt;.
				strbuf.Append("  <sourceAccountId>" + SecurityElement.Escape(eventObject.getSourceAccountId()) + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId()!=null) {
				strbuf.Append("  <targetAccountId>" + SecurityElement.Escape(eventObject.getTargetAccountId()) + "</targetAccountId>\n");
			}
			strbuf.Append("</com.garnonex.model.event.platform.ReviewAssetTask>");
			return strbuf.ToString();
		}
	}
	}
