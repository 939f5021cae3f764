using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Notice that every asset task of a project is done.
    /// </summary>
    public class CompletedProject : AbsEvent
    {
        private string projectId;
        private string projectNativeId;

        public string getProjectId() { return projectId; }

        public void setProjectId(string projectId) { this.projectId = projectId; }

        public string getProjectNativeId() { return projectNativeId; }

        public void setProjectNativeId(string projectNativeId) { this.projectNativeId = projectNativeId; }

        protected override void parseNode(XmlNode childNode)
        {
            if (childNode.Name.ToLower() == "projectId".ToLower()) setProjectId(childNode.InnerText);
            if (childNode.Name.ToLower() == "projectNativeId".ToLower()) setProjectNativeId(childNode.InnerText);
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.platform.CompletedProject";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "projectId", getProjectId());
            appendElement(doc, root, "projectNativeId", getProjectNativeId());
        }

        public static string RanderToXML(CompletedProject eventObject)
        {
            return toXml(eventObject);
        }
    }
}
