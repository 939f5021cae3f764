/*
 * Health-check acknowledgement event carrying a session ID, a success flag, an optional note, a
 * total acknowledgement count, a sequence number and a file name. parseNode fills the fields one
 * XML element at a time, and appendElements writes all six back in declaration order.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.garnonex.model.Event.platform {
	public class HealthCheckAck : AbsEvent {

		private string sessionId;
		private bool success;
		/// <summary>
		/// Stays null unless a note element is parsed or setNote is called.
		/// </summary>
		private string note = null;
		private int totalAckCount;
		private int ackSequenceNo;
		private string ackFileName;
	
		public string getSessionId() {
			return sessionId;
		}

		public void setSessionId(string sessionId) {
			this.sessionId = sessionId;
		}
	
		public bool isSuccess() {
			return success;
		}

		public void setSuccess(bool success) {
			this.success = success;
		}

		public string getNote() {
			return note;
		}

		public void setNote(string note) {
			this.note = note;
		}

		public int getTotalAckCount() {
			return totalAckCount;
		}

		public void setTotalAckCount(int totalAckCount) {
			this.totalAckCount = totalAckCount;
		}

		public int getAckSequenceNo() {
			return ackSequenceNo;
		}

		public void setAckSequenceNo(int ackSequenceNo) {
			this.ackSequenceNo = ackSequenceNo;
		}

		public string getAckFileName() {
			return ackFileName;
		}

		public void setAckFileName(string ackFileName) {
			this.ackFileName = ackFileName;
		}

		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.HealthCheckAck";
		}

		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower()=="sessionId".ToLower()) {
				setSessionId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="success".ToLower()) {
				// Compared with InvariantCultureIgnoreCase, so "TRUE" and "True" set success, and
				// any other text, including an empty element, clears it.
				setSuccess("true".Equals(childNode.InnerText, System.StringComparison.InvariantCultureIgnoreCase));
				return;
			}
			if(childNode.Name.ToLower()=="note".ToLower()) {
				setNote(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="totalAckCount".ToLower()) {
				// int.Parse throws on empty or non-numeric text, so both counter elements must
				// hold integer text such as "3".
				setTotalAckCount(int.Parse(childNode.InnerText));
				return;
			}
			if(childNode.Name.ToLower()=="ackSequenceNo".ToLower()) {
				setAckSequenceNo(int.Parse(childNode.InnerText));
				return;
			}
			if(childNode.Name.ToLower()=="ackFileName".ToLower()) {
				setAckFileName(childNode.InnerText);
				return;
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "sessionId", getSessionId());
			// Written as "True" or "False", which the case-insensitive comparison in parseNode
			// accepts.
			appendElement(doc, root, "success", isSuccess().ToString());
			appendElement(doc, root, "note", getNote());
			appendElement(doc, root, "totalAckCount", getTotalAckCount().ToString());
			appendElement(doc, root, "ackSequenceNo", getAckSequenceNo().ToString());
			appendElement(doc, root, "ackFileName", getAckFileName());
		}
	}
	}
