/*
 * Event carrying a project's id and native id, read and written through the same AbsEvent hooks as
 * the other platform events. parseNode sets one field per matching child element, getJavaTagName
 * names the root element, and appendElements writes both fields back in a fixed order.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.platform
{
    /// <summary>
    /// Notice that every asset task of a project is done.
    /// </summary>
    public class CompletedProject : AbsEvent
    {
        private String projectId;
        private String projectNativeId;

        public String getProjectId()
        {
            return projectId;
        }

        public void setProjectId(String projectId)
        {
            this.projectId = projectId;
        }

        public String getProjectNativeId()
        {
            return projectNativeId;
        }

        public void setProjectNativeId(String projectNativeId)
        {
            this.projectNativeId = projectNativeId;
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Names match in any case, and each match returns at once. An element matching neither
            // name leaves both fields as they were, which is null if they were never set.
            if (childNode.Name.ToLower() == "projectId".ToLower())
            {
                setProjectId(childNode.InnerText);
                return;
            }
            if (childNode.Name.ToLower() == "projectNativeId".ToLower())
            {
                setProjectNativeId(childNode.InnerText);
                return;
            }
        }

        protected override String getJavaTagName()
        {
            return "com.garnonex.model.event.platform.CompletedProject";
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            // Written in the order projectId, then projectNativeId, with whatever the getters
            // return at that moment.
            appendElement(doc, root, "projectId", getProjectId());
            appendElement(doc, root, "projectNativeId", getProjectNativeId());
        }

        public static String RanderToXML(CompletedProject eventObject)
        {
            return toXml(eventObject);
        }
    }
}
