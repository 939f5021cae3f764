/*
 * Asset-task event for a rejected quote, adding a rejection note to the fields of
 * AbsAssetTaskEvent.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.garnonex.model.Event.platform {
	public class RejectedAssetTaskQuote:AbsAssetTaskEvent {

		private string rejectionNote;
	
		public string getRejectionNote() {
			return rejectionNote;
		}

		public void setRejectionNote(string rejectionNote) {
			this.rejectionNote = rejectionNote;
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.RejectedAssetTaskQuote";
		}

		protected override void parseNode(XmlNode childNode) {
			// rejectionNote is handled here, and every other name is passed to
			// AbsAssetTaskEvent.parseNode.
			if(childNode.Name.ToLower()=="rejectionNote".ToLower()) {
			    setRejectionNote(childNode.InnerText);
			} else {
			    base.parseNode(childNode);
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{			
 			// The note is written before the inherited fields.
 			appendElement(doc, root, "rejectionNote", getRejectionNote());
			base.appendElements(doc, root);
		}
	}
}
