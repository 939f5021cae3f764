/*
 * Processing-error event tied to an asset task. It adds a subject, asset, task and project IDs, a
 * fatal flag and a repeat count to the fields of ProcessingError. Its own elements are parsed and
 * written first, and anything else is handed to ProcessingError, so both layers write into the
 * same root element.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.garnonex.model.Event.platform {
	public class AssetTaskProcessingError:ProcessingError {

		private string subject;
		private string assetId;
		private string assetTaskId;
		private string projectId;
		private bool fatal;
		private int repeat;
		
		public string getAssetId() {
			return assetId;
		}

		public void setAssetId(string assetId) {
			this.assetId = assetId;
		}

		public string getAssetTaskId() {
			return assetTaskId;
		}

		public void setAssetTaskId(string assetTaskId) {
			this.assetTaskId = assetTaskId;
		}

		public string getProjectId() {
			return projectId;
		}

		public void setProjectId(string projectId) {
			this.projectId = projectId;
		}

		public bool isFatal() {
			return fatal;
		}

		public void setFatal(bool fatal) {
			this.fatal = fatal;
		}

		public string getSubject() {
			return subject;
		}

		public void setSubject(string subject) {
			this.subject = subject;
		}

		public int getRepeat() {
			return repeat;
		}

		public void setRepeat(int repeat) {
			this.repeat = repeat;
		}

		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower()=="subject".ToLower()) {
				setSubject(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="assetId".ToLower()) {
				setAssetId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="assetTaskId".ToLower()) {
				setAssetTaskId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="projectId".ToLower()) {
				setProjectId(childNode.InnerText);
				return;
			}
			
			// Only "true" in any casing sets fatal; any other text, including an empty element,
			// clears it.
			if(childNode.Name.ToLower()=="fatal".ToLower()) {
				setFatal(childNode.InnerText.ToLower().Equals("true"));
				return;
			}
			// int.Parse throws on empty or non-numeric text and on values outside the Int32 range,
			// so a bad repeat element stops the parse.
			if(childNode.Name.ToLower()=="repeat".ToLower()) {
				setRepeat(int.Parse(childNode.InnerText));
				return;
			}
			// Reached only when no name above matched, which lets ProcessingError read its own
			// elements.
			base.parseNode(childNode);
		}

		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.platform.AssetTaskProcessingError";
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "subject", getSubject());
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "assetId", getAssetId());
			appendElement(doc, root, "projectId", getProjectId());
			appendElement(doc, root, "fatal", isFatal().ToString());
			// repeat is always written, even when it is 0.
			appendElement(doc, root, "repeat", getRepeat().ToString());
			base.appendElements(doc, root);
		}
	}
}
