/*
 * Health-check request event whose only own field is a session ID, set from IdGenerator.createId
 * when the object is built.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.garnonex.model.Event.platform {
	public class HealthCheckReq:AbsEvent {

		private string sessionId;

		public HealthCheckReq() {
			sessionId = com.garnonex.util.IdGenerator.createId();
		}
	
		public string getSessionId() {
			return sessionId;
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.HealthCheckReq";
		}

		protected override void parseNode(XmlNode childNode) {
			// A parsed sessionId replaces the generated one. There is no setter, so parsing is the
			// only way to change it after construction.
			if(childNode.Name.ToLower()=="sessionId".ToLower()) {
			    this.sessionId = childNode.InnerText;
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{			
 			appendElement(doc, root, "sessionId", getSessionId());
		}
	}
}
