/*
 * Event carrying an error message and its details, handled through the same AbsEvent hooks as the
 * other platform events. parseNode copies a matching child element's text into a field,
 * getJavaTagName gives the root element's name, and appendElements writes both fields back.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Error the platform reports on an event it could not process; also what fromXml returns for an unknown tag.
    /// </summary>
    public class ProcessingError : AbsEvent
    {
        private String errorMessage;
        private String errorDetails;

        public String getErrorMessage()
        {
            return errorMessage;
        }

        public void setErrorMessage(String errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        public String getErrorDetails()
        {
            return errorDetails;
        }

        public void setErrorDetails(String errorDetails)
        {
            this.errorDetails = errorDetails;
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Matches ignore case; if called again for another matching element, the later text
            // replaces the earlier one, since each match simply sets the field.
            if (childNode.Name.ToLower() == "errorMessage".ToLower())
            {
                setErrorMessage(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "errorDetails".ToLower())
            {
                setErrorDetails(childNode.InnerText);
                return;
            }
        }

        protected override String getJavaTagName()
        {
            // The package path uses lowercase event while the C# namespace uses Event; this
            // string, not the namespace, names the element.
            return "com.garnonex.model.event.platform.ProcessingError";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "errorMessage", getErrorMessage());
            appendElement(doc, root, "errorDetails", getErrorDetails());
        }

        public static String RanderToXML(ProcessingError eventObject)
        {
            return toXml(eventObject);
        }
    }
}
