/*
 * Shared base for asset-task events that hold a task ID, project ID and name, asset ID, a source
 * and target language pair and a name, all as plain strings. parseNode copies the text of one XML
 * child element into the matching field, and appendElements writes all seven fields back as child
 * elements of the given root. Names are compared after lowercasing both sides, so "AssetTaskID"
 * and "assettaskid" both set assetTaskId. RejectedAssetTaskQuote handles its own element first and
 * passes every other element here.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.platform {
	public abstract class AbsAssetTaskEvent : AbsEvent {

		private string assetTaskId;
		private string projectId;
		private string projectName;
		private string assetId;
		private string sourceLanguageCode;
		private string targetLanguageCode;
		private string name;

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

		public string getProjectName() {
			return projectName;
		}

		public void setProjectName(string projectName) {
			this.projectName = projectName;
		}

		public string getAssetId() {
			return assetId;
		}

		public void setAssetId(string assetId) {
			this.assetId = assetId;
		}

		public string getSourceLanguageCode() {
			return sourceLanguageCode;
		}

		public void setSourceLanguageCode(string sourceLanguageCode) {
			this.sourceLanguageCode = sourceLanguageCode;
		}

		public string getTargetLanguageCode() {
			return targetLanguageCode;
		}

		public void setTargetLanguageCode(string targetLanguageCode) {
			this.targetLanguageCode = targetLanguageCode;
		}

		public string getName() {
			return name;
		}

		public void setName(string name) {
			this.name = name;
		}

		/// <summary>
		/// Element names that match none of the seven fields are ignored, and nothing is passed
		/// further up.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			// Unlike the other branches this one has no return, but none of the later names can
			// match the same element, so only assetTaskId is set.
			if(childNode.Name.ToLower()=="assetTaskId".ToLower()) {
				setAssetTaskId(childNode.InnerText);
			}
			if(childNode.Name.ToLower()=="projectId".ToLower()) {
				setProjectId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="projectName".ToLower()) {
				setProjectName(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="assetId".ToLower()) {
				setAssetId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="name".ToLower()) {
				setName(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="sourceLanguageCode".ToLower()) {
				setSourceLanguageCode(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="targetLanguageCode".ToLower()) {
				setTargetLanguageCode(childNode.InnerText);
				return;
			}
		}

		/// <summary>
		/// The write order differs from the order in which parseNode tests names. This does not
		/// matter, because parsing goes by element name and not by position.
		/// </summary>
		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "assetTaskId", getAssetTaskId());
			appendElement(doc, root, "projectId", getProjectId());
			appendElement(doc, root, "projectName", getProjectName());
			appendElement(doc, root, "assetId", getAssetId());
			appendElement(doc, root, "sourceLanguageCode", getSourceLanguageCode());
			appendElement(doc, root, "targetLanguageCode", getTargetLanguageCode());
			appendElement(doc, root, "name", getName());
		}
	}
	}
