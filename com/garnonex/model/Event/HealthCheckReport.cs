/*
 * A health event report that adds a session id, a detail text and a report file name to the
 * AbsHealthEvent fields. parseNode handles these three element names case-insensitively and passes
 * any other element to the base, and appendElements writes its own three elements before the base
 * fields.
 */
using System;
using System.Xml;
namespace com.garnonex.model.Event
{
    public class HealthCheckReport : AbsHealthEvent
    {
        private string sessionId;
        private string detail;
        private string reportFileName;

        public String getSessionId()
        {
            return sessionId;
        }

        public void setSessionId(String sessionId)
        {
            this.sessionId = sessionId;
        }

        public String getDetail()
        {
            return detail;
        }

        public void setDetail(String detail)
        {
            this.detail = detail;
        }

        public String getReportFileName()
        {
            return reportFileName;
        }

        public void setReportFileName(String reportFileName)
        {
            this.reportFileName = reportFileName;
        }

        /// <summary>
        /// The fully qualified Java class name used as the XML tag for this event.
        /// </summary>
        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.HealthCheckReport";
        }

        protected override void parseNode(XmlNode childNode)
        {
            if (childNode.Name.ToLower() == ("sessionId").ToLower())
            {
                setSessionId((childNode.InnerText));
            }
            else if (childNode.Name.ToLower() == ("detail").ToLower())
            {
                setDetail((childNode.InnerText));
            }
            else if (childNode.Name.ToLower() == ("reportFileName").ToLower())
            {
                setReportFileName(childNode.InnerText);
            }
            else
            {
                // Names not handled here fall through to AbsHealthEvent, which sets the shared
                // health fields or ignores the element.
                base.parseNode(childNode);
            }
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "sessionId", getSessionId());
            appendElement(doc, root, "detail", getDetail());
            appendElement(doc, root, "reportFileName", getReportFileName());
            // The base elements follow these three, so report-specific elements come first in the
            // output.
            base.appendElements(doc, root);
        }
    }
}
