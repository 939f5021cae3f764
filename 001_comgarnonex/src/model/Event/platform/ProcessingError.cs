using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Error the platform reports on an event it could not process; also what fromXml returns for an unknown tag.
    /// </summary>
    public class ProcessingError : AbsEvent
    {
        private string errorMessage;
        private string errorDetails;

        public string getErrorMessage() { return errorMessage; }

        public void setErrorMessage(string errorMessage) { this.errorMessage = errorMessage; }

        public string getErrorDetails() { return errorDetails; }

        public void setErrorDetails(string errorDetails) { this.errorDetails = errorDetails; }

        protected override void parseNode(XmlNode childNode)
        {
            if (childNode.Name.ToLower() == "errorMessage".ToLower()) setErrorMessage(childNode.InnerText);
            if (childNode.Name.ToLower() == "errorDetails".ToLower()) setErrorDetails(childNode.InnerText);
        }

        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.platform.ProcessingError";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "errorMessage", getErrorMessage());
            appendElement(doc, root, "errorDetails", getErrorDetails());
        }

        public static string RanderToXML(ProcessingError eventObject)
        {
            return toXml(eventObject);
        }
    }
}
