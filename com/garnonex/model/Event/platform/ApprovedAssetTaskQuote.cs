/*
 * Quote-approval event that adds an approval note to the fields of StartAssetTaskBase and reports
 * that it is not a pending quote.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.garnonex.model.Event.platform {
	public class ApprovedAssetTaskQuote:StartAssetTaskBase {

		private string approvalNote;
	
		public string getApprovalNote() {
			return approvalNote;
		}

		public void setApprovalNote(string approvalNote) {
			this.approvalNote = approvalNote;
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.ApprovedAssetTaskQuote";
		}

		/// <summary>
		/// Only approvalNote is handled here; every other element name goes to the base parser.
		/// </summary>
		protected override void parseNode(XmlNode childNode) {
			if(childNode.Name.ToLower()=="approvalNote".ToLower()) {
			    setApprovalNote(childNode.InnerText);
			} else {
			    base.parseNode(childNode);
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{			
 			// approvalNote is written before the base fields.
 			appendElement(doc, root, "approvalNote", getApprovalNote());
			base.appendElements(doc, root);
		}
		public override bool isPendingQuote() {
			return false;
		}
	}
}
