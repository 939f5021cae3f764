/*
 * Adds signature, host name, IP, session start time and health state to an event, and maps these
 * fields to and from XML child elements. parseNode matches element names case-insensitively and
 * ignores names it does not know. appendElements writes the same five elements back. The health
 * state is kept as the raw XML text and only parsed into a HealthState when it is read, with
 * anything empty or unparseable reported as Unknown.
 */
using System;
using com.garnonex.model.Event;
using System.Xml;
namespace com.garnonex.model.Event
{
    public abstract class AbsHealthEvent : AbsEvent
    {
        private string signature;
        private string hostName;
        private string IP;
        private DateTime sessionStartTime;
        /// <summary>
        /// Raw text, not the enum: parseNode stores it unparsed and appendElements writes it back
        /// unchanged, so an unrecognised value survives a read-write round trip even though
        /// getHealthState reports Unknown.
        /// </summary>
        private String healthState;

        public String getSignature()
        {
            return signature;
        }

        public void setSignature(String signature)
        {
            this.signature = signature;
        }

        public String getHostName()
        {
            return hostName;
        }

        public void setHostName(String hostName)
        {
            this.hostName = hostName;
        }

        public String getIP()
        {
            return IP;
        }

        public void setIP(String iP)
        {
            IP = iP;
        }

        public DateTime getSessionStartTime()
        {
            return sessionStartTime;
        }

        public void setSessionStartTime(DateTime sessionStartTime)
        {
            this.sessionStartTime = sessionStartTime;
        }

        public HealthState getHealthState()
        {
            HealthState state;
            // Enum.Parse is case-sensitive and throws for unknown names; the catch turns that into
            // Unknown, while a numeric string such as "3" parses to whatever value it names.
            if (!String.IsNullOrEmpty(healthState)) {
                try {
                    state = (HealthState)Enum.Parse(typeof(HealthState), healthState);
                } catch (Exception) {
                    state = HealthState.Unknown;
                }
            } else {
                return HealthState.Unknown;
            }
            return state;
        }

        public void setHealthState(HealthState healthState)
        {
            // The member with numeric value 0 is stored as an empty string, so getHealthState
            // later returns Unknown for it rather than that member.
            if (0 == (int)healthState)
            {
                this.healthState = "";
            }
            else
            {
                this.healthState = healthState.ToString();
            }
        }



        protected override void parseNode(XmlNode childNode)
        {

            if (childNode.Name.ToLower() == ("signature").ToLower())
            {
                setSignature(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == ("hostName").ToLower())
            {
                setHostName(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == ("IP").ToLower())
            {
                setIP(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == ("sessionStartTime").ToLower())
            {
                // The inherited dateTimeFromJavaXml converts the text; appendElements uses
                // xmlJavaDateTime for the reverse, so both helpers must agree on the format.
                setSessionStartTime(dateTimeFromJavaXml(childNode.InnerText));
            }
            else if (childNode.Name.ToLower() == ("healthState").ToLower())
            {
                // Assigned directly instead of through setHealthState so the text is kept exactly
                // as received, even if it names no HealthState.
                healthState = (childNode.InnerText);
            }



        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            appendElement(doc, root, "signature", getSignature());
            appendElement(doc, root, "hostName", getHostName());
            appendElement(doc, root, "IP", getIP());
            appendElement(doc, root, "sessionStartTime", xmlJavaDateTime(getSessionStartTime()));
            appendElement(doc, root, "healthState", healthState);
        }
    }
}
