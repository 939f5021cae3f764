/*
 * An event reporting a provider-side error for an asset task, made up of a subject, a message,
 * details and a fatal flag. Instances are filled either by the five-argument constructor or by
 * parseNode when AbsEvent reads XML, and appendElements writes all five fields back. Unlike the
 * other provider events in this package, it defines no validate or RanderToXML of its own.
 */
using System;
using System.Xml;

namespace com.garnonex.model.Event.provider
{
    public class AssetTaskProviderError : AbsEvent
    {

        private string assetTaskId;
        private string errorMessage;
        private string errorDetails;
        /// <summary>
        /// With no access modifier this field is private. It defaults to false.
        /// </summary>
        bool fatal;
        private string subject;

        /**
   * <p>
   * Creates a new instance of <code>AssetTaskProviderError</code> using
   * default constructors for super classes .
   *
   * </p>
   */
        public AssetTaskProviderError()
            : base()
        {
            //no additional actions
        }

        /**
   * <p>
   * Creates a new instance of <code>AssetTaskProviderError</code>
   *
   * </p>
   *
   * @param assetTaskId
   * @param subject
   * @param errorMessage
   * @param errorDetails
   * @param fatal
   */
        public AssetTaskProviderError(string assetTaskId, string subject, 
                                     string errorMessage, string errorDetails, 
                                     bool fatal)
            : base()
        {
            // The constructor takes assetTaskId before subject. This differs from the element
            // order in appendElements, so arguments must be matched by name.
            this.subject = subject;
            this.assetTaskId = assetTaskId;
            this.errorMessage = errorMessage;
            this.errorDetails = errorDetails;
            this.fatal = fatal;
        }


        public string getAssetTaskId()
        {
            return assetTaskId;
        }

        public void setAssetTaskId(string assetTaskId)
        {
            this.assetTaskId = assetTaskId;
        }

        public bool isFatal()
        {
            return fatal;
        }

        public void setFatal(bool fatal)
        {
            this.fatal = fatal;
        }

        public string getErrorDetails()
        {
            return errorDetails;
        }

        public string getErrorMessage()
        {
            return errorMessage;
        }

        public void setErrorDetails(string errorDetails)
        {
            this.errorDetails = errorDetails;
        }

        public void setErrorMessage(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        public string getSubject()
        {
            return subject;
        }

        public void setSubject(string subject)
        {
            this.subject = subject;
        }


        protected override string getJavaTagName()
        {
            return "com.garnonex.model.event.provider.AssetTaskProviderError";
        }

        protected override void parseNode(XmlNode childNode)
        {
            // Every name comparison lower-cases both sides, so the element names are
            // case-insensitive. Unknown elements are ignored.
            if (childNode.Name.ToLower() == "subject".ToLower())
            {
                    setSubject(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "assetTaskId".ToLower())
            {
                setAssetTaskId(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "fatal".ToLower())
            {
                    // Only text that lower-cases to "true" sets the flag. "True" and "TRUE" count,
                    // while "1" or "yes" give false.
                    setFatal(childNode.InnerText.ToLower().Equals("true"));
            }
            else if (childNode.Name.ToLower() == "errorMessage".ToLower())
            {
                setErrorMessage(childNode.InnerText);
            }
            else if (childNode.Name.ToLower() == "errorDetails".ToLower())
            {
                setErrorDetails(childNode.InnerText);
            }
        }

        protected override void appendElements(XmlDocument doc, XmlElement root)
        {
            // The written order is subject, assetTaskId, fatal, errorMessage, errorDetails.
            // parseNode accepts these elements in any order.
            appendElement(doc, root, "subject", getSubject());
            appendElement(doc, root, "assetTaskId", getAssetTaskId());
            // bool.ToString yields "True" or "False", and the ToLower in parseNode reads either
            // value back correctly.
            appendElement(doc, root, "fatal", isFatal().ToString());
            appendElement(doc, root, "errorMessage", getErrorMessage());
            appendElement(doc, root, "errorDetails", getErrorDetails());
        }

    }

}
