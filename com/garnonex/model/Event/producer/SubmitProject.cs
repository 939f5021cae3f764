/*
 * Producer-side event submitting a project with an ID, a native ID, a name, a deadline, tags, a
 * description and an additional-services request. A new instance already has a project ID from
 * IdGenerator.createId and a deadline seven days after construction, and parsed XML or the setters
 * can replace either. validate requires the project ID and then the name. The deadline is read
 * with dateTimeFromJavaXml and written with xmlJavaDateTime, and RanderToXML escapes the text
 * fields.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
namespace com.garnonex.model.Event.producer
{
	public class SubmitProject:AbsEvent {

		/// <summary>
		/// Generated per instance, so every SubmitProject holds the generated ID unless one is
		/// parsed or set.
		/// </summary>
		private string projectId = com.garnonex.util.IdGenerator.createId();
		private string projectNativeId;
		private string name;
		/// <summary>
		/// DateTime.Now is local time, so the default is seven days after construction in the local
		/// zone. For example, an object built at noon on day 1 has a deadline of noon on day 8.
		/// </summary>
		private DateTime deadline = DateTime.Now.AddDays(7);
		private string tags;
		private string description;
		private string additionalServicesRequest;


		public string getAdditionalServicesRequest() {
			return additionalServicesRequest;
		}

		public string getDescription() {
			return description;
		}

		public string getName() {
			return name;
		}

		public DateTime getDeadline() {
			return deadline;
		}

		public string getProjectId() {
			return projectId;
		}

		public string getProjectNativeId() {
			return projectNativeId;
		}

		public string getTags() {
			return tags;
		}

		public void setAdditionalServicesRequest(string additionalServicesRequest) {
			this.additionalServicesRequest = additionalServicesRequest;
		}

		public void setDescription(string description) {
			this.description = description;
		}

		public void setName(string name) {
			this.name = name;
		}

		public void setDeadline(DateTime deadline) {
			this.deadline = deadline;
		}

		public void setProjectId(string projectId) {
			this.projectId = projectId;
		}

		public void setProjectNativeId(string projectNativeId) {
			this.projectNativeId = projectNativeId;
		}

		public void setTags(string tags) {
			this.tags = tags;
		}

		/// <summary>
		/// Declared with new, so these checks apply only through a SubmitProject reference. The
		/// project ID is tested first, so with both it and the name empty, the project ID message
		/// is returned.
		/// </summary>
		public new string validate() {
			if(projectId==null || projectId.Length==0) {
				return "Invalid project ID.";
			}
			if(name==null || name.Length==0) {
				return "Invalid name.";
			}
			return base.validate();
		}
	
		protected override string getJavaTagName() {
		    return "com.garnonex.model.event.producer.SubmitProject";
		}

		/// <summary>
		/// Each recognised name returns at once, and other names are ignored here.
		/// </summary>
		protected override void parseNode(XmlNode childNode)
		{
			if(childNode.Name.ToLower()=="projectId".ToLower()) {
				setProjectId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="projectNativeId".ToLower()) {
				setProjectNativeId(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="name".ToLower()) {
				setName(childNode.InnerText);
				return;
			}
			// The deadline text is converted by dateTimeFromJavaXml. appendElements and
			// RanderToXML write it back with xmlJavaDateTime.
			if(childNode.Name.ToLower()=="deadline".ToLower()) {
				setDeadline(dateTimeFromJavaXml(childNode.InnerText));
				return;
			}
			if(childNode.Name.ToLower()=="tags".ToLower()) {
				setTags(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="description".ToLower()) {
				setDescription(childNode.InnerText);
				return;
			}
			if(childNode.Name.ToLower()=="additionalServicesRequest".ToLower()) {
				setAdditionalServicesRequest(childNode.InnerText);
				return;
			}
		}

		protected override void appendElements(XmlDocument doc, XmlElement root)
		{
			appendElement(doc, root, "projectId", getProjectId());
			appendElement(doc, root, "projectNativeId", getProjectNativeId());
			appendElement(doc, root, "name", getName());
			// The deadline always has a value, so it is always written in xmlJavaDateTime form.
			appendElement(doc, root, "deadline", xmlJavaDateTime(getDeadline()));
			appendElement(doc, root, "tags", getTags());
			appendElement(doc, root, "description", getDescription());
			appendElement(doc, root, "additionalServicesRequest", getAdditionalServicesRequest());
		}

		/// <summary>
		/// Hand-built XML; the project's own text fields are escaped. projectId, deadline, eventId and createDate are always
		/// written, so a null projectId becomes an empty element. Optional strings are left out
		/// when they are null.
		/// </summary>
		public static string RanderToXML(SubmitProject eventObject) {
			StringBuilder strbuf = new StringBuilder();
			strbuf.Append("<com.garnonex.model.event.producer.SubmitProject>\n");
			// Escape returns null for a null projectId, which concatenates as nothing and leaves
			// an empty element.
			strbuf.Append("  <projectId>" + SecurityElement.Escape(eventObject.getProjectId()) + "</projectId>\n");
		
			if(eventObject.getProjectNativeId()!=null) {
				strbuf.Append("  <projectNativeId>" + SecurityElement.Escape(eventObject.getProjectNativeId()) + "</projectNativeId>\n");
			}
			// name is optional in this XML even though validate rejects an empty name, so this
			// text can be built for an event that fails validation.
			if(eventObject.getName()!=null) {
				strbuf.Append("  <name>" + SecurityElement.Escape(eventObject.getName()) + "</name>\n");
			}
			strbuf.Append("  <deadline>" + xmlJavaDateTime(eventObject.getDeadline()) + "</deadline>\n");
		
			if(eventObject.getTags()!=null) {
				strbuf.Append("  <tags>" + SecurityElement.Escape(eventObject.getTags()) + "</tags>\n");
			}
			if(eventObject.getDescription()!=null) {
				strbuf.Append("  <description>" + SecurityElement.Escape(eventObject.getDescription()) + "</description>\n");
			}
			if(eventObject.getAdditionalServicesRequest()!=null) {
				strbuf.Append("  <additionalServicesRequest>" + SecurityElement.Escape(eventObject.getAdditionalServicesRequest()) + "</additionalServicesRequest>\n");
			}
			// eventId and createDate always follow the project fields. The account IDs come last,
			// and only when they are not null.
			strbuf.Append("  <eventId>" + eventObject.getEventId() + "</eventId>\n");
			strbuf.Append("  <createDate>" + xmlJavaDateTime(eventObject.getCreateDate()) + "</createDate>\n");
		
			if(eventObject.getSourceAccountId()!=null) {
				strbuf.Append("  <sourceAccountId>" + eventObject.getSourceAccountId() + "</sourceAccountId>\n");
			}
			if(eventObject.getTargetAccountId()!=null) {
				strbuf.Append("  <targetAccountId>" + eventObject.getTargetAccountId() + "</targetAccountId>\n");
			}
			strbuf.Append("</com.garnonex.model.event.producer.SubmitProject>");
			return strbuf.ToString();
		}
	}
	}
