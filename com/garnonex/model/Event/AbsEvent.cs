/*
 * Reads and writes event messages as XML text and holds the fields that every event shares.
 * fromXml loads the text and picks an event type by matching the root tag name against a fixed
 * list of blank instances. parseXml then fills the four common fields itself and hands every other
 * child node to the subclass's parseNode. Writing goes the other way: the instance toXml builds a
 * root named by getJavaTagName, lets the subclass add its elements through appendElements, then
 * appends the common fields; the static toXml replaces every non-ASCII character with a numeric
 * reference. createDate travels as text made by xmlJavaDateTime and read back by
 * dateTimeFromJavaXml.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

using com.garnonex.util;

using com.garnonex.model.Event.provider;
using com.garnonex.model.Event.platform;
using com.garnonex.model.Event.producer;

namespace com.garnonex.model.Event
{
    /// <summary>
    /// Subclasses supply three things: the root tag name, the parsing of their own child nodes and
    /// the writing of their own elements. The base class keeps the id, the creation time and the
    /// two account ids that every event carries, and reads and writes those itself.
    /// </summary>
    public abstract class AbsEvent : IEvent
    {
        /// <summary>
        /// Every instance gets an id from IdGenerator when it is constructed, and that includes
        /// each blank candidate that fromXml builds. parseXml overwrites the id when the XML
        /// carries an eventId element. The field is protected, so subclasses can read it directly.
        /// </summary>
        protected string eventId = IdGenerator.createId();
        /// <summary>
        /// Holds the local time at construction. A parsed event keeps this value when its XML has
        /// no createDate element; when it has one, the parsed value replaces it.
        /// </summary>
        private DateTime createDate = DateTime.Now;

        /// <summary>
        /// Both account ids start as null. appendElement skips null or empty values, so an event
        /// whose ids were never set is written without those elements and reads back with them
        /// still null. validate requires the source id but not the target id.
        /// </summary>
        private string sourceAccountId;
        private string targetAccountId;

        /// <summary>
        /// Only subclasses construct events. The field initializers above run first, so a new event
        /// already has an id and a creation time before any setter or parse step.
        /// </summary>
        protected AbsEvent() { }

        /**
         * Root element to be added to a Document object before building an AbsEvent.toXml() string.
         */
        protected static string xmlHeader = "";

        /**
         * Parses childNode and populates the appropriate member variables in this AbsEvent object.
         */
        protected abstract void parseNode(System.Xml.XmlNode childNode);

        /**
         * Returns the event tag name as embedded in the Java server Event objects.
         */
        protected abstract string getJavaTagName();

        /**
         * Appends additional element tags to the XML document root.
         */
        protected abstract void appendElements(XmlDocument doc, XmlElement root);




        /// <summary>
        /// Turns an event's XML text into an instance of the matching subclass. Malformed XML makes
        /// LoadXml throw an XmlException, which is not caught here. Well-formed XML whose root tag
        /// matches no listed type returns a new ProcessingError instead of throwing; that object
        /// carries a fresh id and the current time, not anything read from the input.
        /// </summary>
        public static AbsEvent fromXml(string eventString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(eventString);
            // DocumentElement is the single top-level element, and its tag name decides the event
            // type.
            XmlNode root = (XmlNode)doc.DocumentElement;

            // A fresh instance of each known type is built on every call, only so that
            // getJavaTagName can be asked of it. The instance whose tag matches becomes the
            // returned event, and all the others are dropped. The list is searched in order, so if
            // two types return the same tag name, the earlier entry wins.
            AbsEvent[] eventTypes = new AbsEvent[] {
                //////////////////////////////
                // SOURCE PROVIDER EVENTS
                new provider.AcceptAssetTask(),
                new provider.SubmitAssetTask(),
                new provider.UpdateAssetTaskState(),
                new provider.AcceptNeedAssetTaskUpdate(),
                new provider.AcceptUpdateTMAsset(),
                new provider.SubmitUpdatedAssetTask(),
                new provider.AcceptNeedTranslationCorrectionAssetTask(),
                new provider.SubmitTranslationCorrectionAssetTask(),
                new provider.AssetTaskProviderError(),

                //////////////////////////////
                // SOURCE PLATFORM EVENTS
                new platform.ApprovedAssetTask(),
                new platform.CanceledAssetTask(),
	            new platform.CanceledSupportAsset(),
	            new platform.CompletedProject(),
	            new platform.ProcessingError(),
	            new platform.RejectedAssetTask(),
	            new platform.ReviewAssetTask(),
	            new platform.StartAssetTask(),
	            new platform.StartSupportAsset(),
	            new platform.UpdatedAssetTaskState(),
	            new platform.ReviewUpdatedAssetTask(),
                new platform.StartNeedAssetTaskUpdate(),
	            new platform.StartUpdateTMAsset(),
	            new platform.ApprovedTranslationCorrectionAssetTask(),
	            new platform.ReviewTranslationCorrectionAssetTask(),
                new platform.StartNeedTranslationCorrectionAssetTask(),
                new platform.AssetTaskProcessingError(),


                //////////////////////////////
                // TARGET PRODUCER EVENTS
                new producer.ApproveAssetTask(),
	            new producer.CancelAsset(),
	            new producer.CancelProject(),
	            new producer.CancelSupportAsset(),
	            new producer.CreateAsset(),
	            new producer.CreateSupportAsset(),
	            new producer.RejectAssetTask(),
	            new producer.SubmitProject(),
	            new producer.NeedAssetTaskUpdate(),
	            new producer.CreateUpdateTMAsset(),
	            new producer.ReceivedUpdatedAssetTask(),
	            new producer.NeedTranslationCorrectionAsset(),
	            new producer.ReceivedTranslationCorrectionAssetTask(),
                new producer.AcknowledgeAssetTaskTranslation(),
				new platform.AcknowledgedAssetTaskTranslation(),
				new platform.StartAssetTaskQuote(),
				new platform.ApprovedAssetTaskQuote(),
				new platform.RejectedAssetTaskQuote(),
				new producer.ApproveAssetTaskQuote(),
				new producer.RejectAssetTaskQuote(),
                //////////////////////////////
                // SOURCE PROVIDER HEARTBEAT / LINK CHECK EVENTS
                new platform.HealthCheckAck(),
                //////////////////////////////
                // TARGET PRODUCER HEARTBEAT / LINK CHECK EVENTS
                new platform.HealthCheckReq(),
                new HeartBeat(),
                new HealthCheckReport(),
            };


            // The loop stops at the first match; later entries are never asked.
            foreach (AbsEvent eventType in eventTypes)
            {
                // Tag names are compared without regard to case, so a root written in lower case
                // still matches a tag name given in mixed case. The matching candidate itself is
                // then filled by parseXml and returned, so no second instance is made.
                if (eventType.getJavaTagName().Equals(root.Name, StringComparison.InvariantCultureIgnoreCase))
                    return eventType.parseXml(doc, root);
            }
            // If the event string doesn't match any AbsEvent by its root tag name, return this...
            return new platform.ProcessingError();
        }


        /**
         * This method should NOT be called directly.  Its parent class is casting itself.
         * Deserializes an XML event string into an AbsEvent object
         * 
         * Caller should map the event strings root tag name to determine the return type
         */
        private AbsEvent parseXml(XmlDocument xmldoc, XmlNode root)
        {
            // GetElementsByTagName searches the whole document, not just the top level. An element
            // nested anywhere below the root that shares the root's name therefore raises the
            // count above one.
            XmlNodeList roots = xmldoc.GetElementsByTagName(root.Name);
            
            // Fields are read only when exactly one such element exists. Otherwise the candidate
            // comes back untouched, keeping its generated id and construction time, with no error
            // raised.
            if (roots.Count == 1)
            {
                // Only direct children of the root are visited, so each common field must sit
                // directly under the root. Non-element children, such as comments, are passed to
                // parseNode like any other unrecognised node.
                XmlNodeList paramList = roots[0].ChildNodes;

                for (int i = 0; i < paramList.Count; i++)
                {
                    // createDate text goes through dateTimeFromJavaXml, which does not throw on
                    // unreadable text and falls back to the current time. A garbled date is
                    // therefore replaced, not rejected.
                    XmlNode childNode = paramList[i];

                    // Both names are lowercased before comparing, so eventId, EVENTID and eventid
                    // all match. A repeated element is applied again, so its last occurrence wins.
                    // InnerText of an empty element is an empty string, not null: an empty eventId
                    // element sets the id to "", which validate then reports as invalid.
                    if (childNode.Name.ToLower() == "eventId".ToLower())
                        this.setEventId(childNode.InnerText);
                    else if (childNode.Name.ToLower() == "createDate".ToLower())
                        this.setCreateDate(AbsEvent.dateTimeFromJavaXml(childNode.InnerText));
                    else if (childNode.Name.ToLower() == "sourceAccountId".ToLower())
                        this.setSourceAccountId(childNode.InnerText);
                    else if (childNode.Name.ToLower() == "targetAccountId".ToLower())
                        this.setTargetAccountId(childNode.InnerText);
                    else
                        this.parseNode(childNode);
                }
            }
            // Returns the same object the loop filled, so fromXml hands back the candidate
            // instance itself.
            return this;
        }

        /// <summary>
        /// Public entry point for writing. It builds the XML through the instance toXml and then
        /// escapes non-ASCII characters, so the returned string contains only characters up to
        /// 0x7F.
        /// </summary>
        public static string toXml(AbsEvent eventObject)
        {
            return escapeNonAscii(eventObject.toXml());
        }

        private static string escapeNonAscii(string str)
        {

            // Twice the input length is only the starting capacity. A text with many escaped
            // characters grows past it, since each one becomes at least six characters, as in
            // "&#128;".
            StringBuilder retval = new StringBuilder(str.Length * 2);
            for(int i = 0; i < str.Length; i++) {
                char ch = str[i];
                // Any character above 0x7F becomes a decimal character reference, a surrogate
                // pair giving a single reference. For
                // example, 'é' (233) is written as "&#233;", and '€' (8364) as "&#8364;". ASCII
                // passes through unchanged, including the markup itself.
                if (ch > 0x7f)
                {
                    int chi = (int) ch;
                    // When the high surrogate is followed by a low surrogate, the index is
                    // advanced past the partner so the low half is not written again. A character
                    // above U+FFFF, stored as two chars, thus gives one reference whose number is
                    // above 65535. A surrogate without its partner is written as its own char
                    // code.
                    if (char.IsHighSurrogate(ch) && i + 1 < str.Length && char.IsLowSurrogate(str[i + 1]))
                        chi = char.ConvertToUtf32(ch, str[++i]);
                    retval.Append("&#");
                    retval.Append(chi.ToString());
                    retval.Append(';');
                }
                else
                {
                    retval.Append(ch);
                }
            }
            return retval.ToString();
        }

        /**
         * Provides common method for assembling event XML for transmission to the server
         * @param eventObject The event object to transform into an XML string
         * @return eventXmlString Ready for immediate transmission to the server
         */
        public static string toXml_Old(AbsEvent eventObject)
        {
            // SOURCE PROVIDER EVENTS
             if (eventObject is provider.AcceptAssetTask)
                return provider.AcceptAssetTask.RanderToXML((provider.AcceptAssetTask)eventObject);
            // Each type is tested in turn and handed to its own static RanderToXML, and the first
            // is-test that succeeds decides the result. Types not listed here fall through to the
            // final null. These include AssetTaskProviderError, the quote and health-check events
            // and HeartBeat, so callers must be ready for a null result.
            if (eventObject is provider.SubmitAssetTask)
                return provider.SubmitAssetTask.RanderToXML((provider.SubmitAssetTask)eventObject);
            if (eventObject is provider.UpdateAssetTaskState)
                return provider.UpdateAssetTaskState.RanderToXML((provider.UpdateAssetTaskState)eventObject);
            if (eventObject is provider.AcceptNeedAssetTaskUpdate)
                return provider.AcceptNeedAssetTaskUpdate.RanderToXML((provider.AcceptNeedAssetTaskUpdate)eventObject);
            if (eventObject is provider.AcceptUpdateTMAsset)
                return provider.AcceptUpdateTMAsset.RanderToXML((provider.AcceptUpdateTMAsset)eventObject);
            if (eventObject is provider.SubmitUpdatedAssetTask)
                return provider.SubmitUpdatedAssetTask.RanderToXML((provider.SubmitUpdatedAssetTask)eventObject);
            if (eventObject is provider.AcceptNeedTranslationCorrectionAssetTask)
                return provider.AcceptNeedTranslationCorrectionAssetTask.RanderToXML((provider.AcceptNeedTranslationCorrectionAssetTask)eventObject);
            if (eventObject is provider.SubmitTranslationCorrectionAssetTask)
                return provider.SubmitTranslationCorrectionAssetTask.RanderToXML((provider.SubmitTranslationCorrectionAssetTask)eventObject);

            // TARGET PRODUCER EVENTS
            if (eventObject is producer.ApproveAssetTask)
                return producer.ApproveAssetTask.RanderToXML((producer.ApproveAssetTask)eventObject);
            if (eventObject is producer.CreateUpdateTMAsset)
                return producer.CreateUpdateTMAsset.RanderToXML((producer.CreateUpdateTMAsset)eventObject);
            if (eventObject is producer.NeedAssetTaskUpdate)
                return producer.NeedAssetTaskUpdate.RanderToXML((producer.NeedAssetTaskUpdate)eventObject);
            if (eventObject is producer.ReceivedUpdatedAssetTask)
                return producer.ReceivedUpdatedAssetTask.RanderToXML((producer.ReceivedUpdatedAssetTask)eventObject);
            if (eventObject is producer.CancelAsset)
                return producer.CancelAsset.RanderToXML((producer.CancelAsset)eventObject);
            if (eventObject is producer.CancelProject)
                return producer.CancelProject.RanderToXML((producer.CancelProject)eventObject);
            if (eventObject is producer.CancelSupportAsset)
                return producer.CancelSupportAsset.RanderToXML((producer.CancelSupportAsset)eventObject);
            if (eventObject is producer.CreateAsset)
                return producer.CreateAsset.RanderToXML((producer.CreateAsset)eventObject);
            if (eventObject is producer.CreateSupportAsset)
                return producer.CreateSupportAsset.RanderToXML((producer.CreateSupportAsset)eventObject);
            if (eventObject is producer.RejectAssetTask)
                return producer.RejectAssetTask.RanderToXML((producer.RejectAssetTask)eventObject);
            if (eventObject is producer.SubmitProject)
                return producer.SubmitProject.RanderToXML((producer.SubmitProject)eventObject);
            if (eventObject is producer.NeedTranslationCorrectionAsset)
                return producer.NeedTranslationCorrectionAsset.RanderToXML((producer.NeedTranslationCorrectionAsset)eventObject);
            if (eventObject is producer.ReceivedTranslationCorrectionAssetTask)
                return producer.ReceivedTranslationCorrectionAssetTask.RanderToXML((producer.ReceivedTranslationCorrectionAssetTask)eventObject);

            // SOURCE PLATFORM EVENTS
            if (eventObject is platform.ApprovedAssetTask)
                return platform.ApprovedAssetTask.RanderToXML((platform.ApprovedAssetTask)eventObject);
            if (eventObject is platform.CanceledAssetTask)
                return platform.CanceledAssetTask.RanderToXML((platform.CanceledAssetTask)eventObject);
            if (eventObject is platform.CanceledSupportAsset)
                return platform.CanceledSupportAsset.RanderToXML((platform.CanceledSupportAsset)eventObject);
            if (eventObject is platform.CompletedProject)
                return platform.CompletedProject.RanderToXML((platform.CompletedProject)eventObject);
            if (eventObject is platform.ProcessingError)
                return platform.ProcessingError.RanderToXML((platform.ProcessingError)eventObject);
            if (eventObject is platform.RejectedAssetTask)
                return platform.RejectedAssetTask.RanderToXML((platform.RejectedAssetTask)eventObject);
            if (eventObject is platform.ReviewAssetTask)
                return platform.ReviewAssetTask.RanderToXML((platform.ReviewAssetTask)eventObject);
            if (eventObject is platform.StartAssetTask)
                return platform.StartAssetTask.RanderToXML((platform.StartAssetTask)eventObject);
            if (eventObject is platform.StartSupportAsset)
                return platform.StartSupportAsset.RanderToXML((platform.StartSupportAsset)eventObject);
            if (eventObject is platform.UpdatedAssetTaskState)
                return platform.UpdatedAssetTaskState.RanderToXML((platform.UpdatedAssetTaskState)eventObject);
            if (eventObject is platform.ReviewUpdatedAssetTask)
                return platform.ReviewUpdatedAssetTask.RanderToXML((platform.ReviewUpdatedAssetTask)eventObject);
            if (eventObject is platform.StartNeedAssetTaskUpdate)
                return platform.StartNeedAssetTaskUpdate.RanderToXML((platform.StartNeedAssetTaskUpdate)eventObject);
            if (eventObject is platform.StartUpdateTMAsset)
                return platform.StartUpdateTMAsset.RanderToXML((platform.StartUpdateTMAsset)eventObject);
            if (eventObject is platform.ApprovedTranslationCorrectionAssetTask)
                return platform.ApprovedTranslationCorrectionAssetTask.RanderToXML((platform.ApprovedTranslationCorrectionAssetTask)eventObject);
            if (eventObject is platform.ReviewTranslationCorrectionAssetTask)
                return platform.ReviewTranslationCorrectionAssetTask.RanderToXML((platform.ReviewTranslationCorrectionAssetTask)eventObject);
            if (eventObject is platform.StartNeedTranslationCorrectionAssetTask)
                return platform.StartNeedTranslationCorrectionAssetTask.RanderToXML((platform.StartNeedTranslationCorrectionAssetTask)eventObject);

            // Reached only when none of the type tests above matched the runtime type.
            return null;

        }

        /// <summary>
        /// Builds the XML text for this event. The result is indented with CRLF line ends and is
        /// not yet ASCII-escaped; the static toXml adds the escaping.
        /// </summary>
        protected string toXml()
        {
            /**
             * Create root element for document
             */
            XmlDocument doc = new XmlDocument();
            // The root is named by getJavaTagName, the same name fromXml matches when reading. A
            // written event therefore reads back as the same type, as long as that name is unique
            // in fromXml's list.
            XmlElement root = doc.CreateElement(this.getJavaTagName());
            // Subclass elements are added first, so in the output they come before eventId,
            // createDate and the two account ids.
            appendElements(doc, root);

            /**
             * Append common EventQueue elements
             */
            appendElement(doc, root, "eventId", this.getEventId());
            // createDate is written in the "yyyy-MM-dd HH:mm:ss.fff GMT+hh:mm" form produced by
            // xmlJavaDateTime, which dateTimeFromJavaXml reads back.
            appendElement(doc, root, "createDate", AbsEvent.xmlJavaDateTime(this.getCreateDate()));
            // Account ids that are null or empty produce no element at all, because of
            // appendElement's check, so the reader leaves those fields at their defaults.
            appendElement(doc, root, "sourceAccountId", this.getSourceAccountId());
            appendElement(doc, root, "targetAccountId", this.getTargetAccountId());

            // The root is attached only after all its children are added. CreateElement gives a
            // node owned by doc but not yet part of its tree.
            doc.AppendChild(root);

            /**
             * Return an XML string
             */
            StringBuilder sb = new StringBuilder();

            // Indentation changes only the whitespace between elements. Element text set through
            // InnerText is written unchanged, apart from markup escaping.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineChars = "\r\n";
            settings.Encoding = Encoding.UTF8;
            // Replace rewrites line breaks inside text to NewLineChars. Values passed through
            // appendElement already have their line breaks turned into spaces.
            settings.NewLineHandling = NewLineHandling.Replace;
            // The using block disposes the writer, which flushes it, before sb is read. Reading sb
            // inside the block could miss output that is still buffered.
            using(System.Xml.XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                doc.Save(writer);
            }
            return sb.ToString();
        }

        /**
         * Appends a named element to root, with unwanted control characters removed from value
         */
        protected void appendElement(XmlDocument doc, XmlElement root, string name, string value)
        {
            // Null and empty values are both skipped, so no element is ever written empty. A value
            // made only of control characters is not empty, and is written as spaces.
            if (!string.IsNullOrEmpty(value))
            {
                XmlElement node = doc.CreateElement(name); 
                // Assigning InnerText makes characters such as < and & get escaped when the
                // document is written, so the value is kept as text rather than markup.
                node.InnerText = removeControlChars(value);
                root.AppendChild(node);
            }
        }

        public static string removeControlChars(string passString)
        {
            // Character codes 0 through 31 become spaces, which includes tab (9), line feed (10)
            // and carriage return (13). So "a\r\nb" is written as "a  b". Codes 32 and above are
            // left as they are. The argument must not be null.
            for (int i = 0; i < 32; i++)
            {
                // Each pass builds a new string, so every value goes through 32 replacements
                // whether or not it holds any control characters.
                passString = passString.Replace(((char)i), ' ');
            }
            return passString;
        }

        public DateTime getCreateDate()
        {
            return createDate;
        }

        public string getEventId()
        {
            return eventId;
        }

        public string getSourceAccountId()
        {
            return sourceAccountId;
        }

        public string getTargetAccountId()
        {
            return targetAccountId;
        }

        /**
         * static public String xmlJavaDateTime(Date dt);
         * 
         * Use this method to set the createDate element of a SourceEvent for 
         * the Java Matchmaker src.
         * 
         * Format: yyyy-MM-dd HH:mm:ss.SSS zzzz (GMT+00:00)
         */
        public static string xmlJavaDateTime(DateTime dt)
        {
            // InvariantCulture keeps the digits and separators fixed whatever the machine's
            // culture. HH is a 24-hour clock, and fff always gives three millisecond digits, so 9
            // ms becomes ".009".
            string relFormat = dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // The offset comes from this machine's zone as it applies to dt. Minutes are kept:
            // a +05:30 zone gives the label "GMT+05:30".
            TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(dt);
            // Only the whole-hour part of the offset picks the label. Hours of 0, or any value
            // outside -12 to 14, leave the plain "GMT" label. That label does not end in ":00", so
            // it also skips the minutes step below.
            int hours = offset.Hours;
            string TimeZone = "GMT";
            switch (hours)
            {
                case -12:
                    TimeZone = "GMT-12:00";
                    break;
                case -11:
                    TimeZone = "GMT-11:00";
                    break;
                case -10:
                    TimeZone = "GMT-10:00";
                    break;
                case -9:
                    TimeZone = "GMT-09:00";
                    break;
                case -8:
                    TimeZone = "GMT-08:00";
                    break;
                case -7:
                    TimeZone = "GMT-07:00";
                    break;
                case -6:
                    TimeZone = "GMT-06:00";
                    break;
                case -5:
                    TimeZone = "GMT-05:00";
                    break;
                case -4:
                    TimeZone = "GMT-04:00";
                    break;
                case -3:
                    TimeZone = "GMT-03:00";
                    break;
                case -2:
                    TimeZone = "GMT-02:00";
                    break;
                case -1:
                    TimeZone = "GMT-01:00";
                    break;
                case 1:
                    TimeZone = "GMT+01:00";
                    break;
                case 2:
                    TimeZone = "GMT+02:00";
                    break;
                case 3:
                    TimeZone = "GMT+03:00";
                    break;
                case 4:
                    TimeZone = "GMT+04:00";
                    break;
                case 5:
                    TimeZone = "GMT+05:00";
                    break;
                case 6:
                    TimeZone = "GMT+06:00";
                    break;
                case 7:
                    TimeZone = "GMT+07:00";
                    break;
                case 8:
                    TimeZone = "GMT+08:00";
                    break;
                case 9:
                    TimeZone = "GMT+09:00";
                    break;
                case 10:
                    TimeZone = "GMT+10:00";
                    break;
                case 11:
                    TimeZone = "GMT+11:00";
                    break;
                case 12:
                    TimeZone = "GMT+12:00";
                    break;
                case 13:
                    TimeZone = "GMT+13:00";
                    break;
                case 14:
                    TimeZone = "GMT+14:00";
                    break;
            }
            // Swaps the trailing "00" for the offset's minutes. For -03:30, Hours is -3 and
            // Minutes is -30, so "GMT-03:00" becomes "GMT-03:" plus "30". Math.Abs keeps a second
            // minus sign out of the label.
            if (offset.Minutes != 0 && TimeZone.EndsWith(":00"))
                TimeZone = TimeZone.Substring(0, TimeZone.Length - 2) + Math.Abs(offset.Minutes).ToString("00");
            // Example: a local time of 14:05:09.007 in a zone two hours ahead of UTC ends in
            // "14:05:09.007 GMT+02:00". dateTimeFromJavaXml maps that label back to a "+02:00"
            // suffix.
            return relFormat + " " + TimeZone;
        }

        /// <summary>
        /// Turns the text form of a date back into a DateTime. It swaps the trailing zone label for
        /// a numeric offset that DateTime.Parse understands, then parses the result. The suffixes
        /// are tested top to bottom, and only the first one that matches is applied.
        /// </summary>
        public static DateTime dateTimeFromJavaXml(string dt)
        {
            // The current local time is the fallback value, returned whenever parsing fails,
            // including for an empty string.
            DateTime retVal = DateTime.Now;
            // dt must not be null: the first EndsWith would throw, and that call is outside the
            // try. Each suffix starts with a space, so a short label cannot match inside a longer
            // one; " CST" does not match text ending in "CCST". Example: "… 14:05:09.007
            // GMT-05:00" becomes "… 14:05:09.007-05:00".
            if (dt.EndsWith(" GMT-12:00"))
                    dt = dt.Replace(" GMT-12:00", "-12:00");
                else if (dt.EndsWith(" GMT-11:00"))
                    dt = dt.Replace(" GMT-11:00", "-11:00");
                else if (dt.EndsWith(" WSST"))
                    dt = dt.Replace(" WSST", "-11:00");
                else if (dt.EndsWith(" SDT"))
                    dt = dt.Replace(" SDT", "-11:00");
                else if (dt.EndsWith(" NUST"))
                    dt = dt.Replace(" NUST", "-11:00");
                else if (dt.EndsWith(" GMT-10:00"))
                    dt = dt.Replace(" GMT-10:00", "-10:00");
                else if (dt.EndsWith(" HADT"))
                    dt = dt.Replace(" HADT", "-10:00");
                else if (dt.EndsWith(" HDT"))
                    dt = dt.Replace(" HDT", "-10:00");
                else if (dt.EndsWith(" TKST"))
                    dt = dt.Replace(" TKST", "-10:00");
                else if (dt.EndsWith(" CKHST"))
                    dt = dt.Replace(" CKHST", "-10:00");
                else if (dt.EndsWith(" TAHST"))
                    dt = dt.Replace(" TAHST", "-10:00");
                else if (dt.EndsWith(" MARST"))
                    dt = dt.Replace(" MARST", "-09:00");
                else if (dt.EndsWith(" AKDT"))
                    dt = dt.Replace(" AKDT", "-09:00");
                else if (dt.EndsWith(" GMT-09:00"))
                    dt = dt.Replace(" GMT-09:00", "-09:00");
                else if (dt.EndsWith(" GAMST"))
                    dt = dt.Replace(" GAMST", "-09:00");
                else if (dt.EndsWith(" PDT"))
                    dt = dt.Replace(" PDT", "-08:00");
                else if (dt.EndsWith(" GMT-08:00"))
                    dt = dt.Replace(" GMT-08:00", "-08:00");
                else if (dt.EndsWith(" MDT"))
                    dt = dt.Replace(" MDT", "-07:00");
                else if (dt.EndsWith(" GMT-07:00"))
                    dt = dt.Replace(" GMT-07:00", "-07:00");
                else if (dt.EndsWith(" CDT"))
                    dt = dt.Replace(" CDT", "-06:00");
                else if (dt.EndsWith(" EASST"))
                    dt = dt.Replace(" EASST", "-06:00");
                else if (dt.EndsWith(" GMT-06:00"))
                    dt = dt.Replace(" GMT-06:00", "-06:00");
                else if (dt.EndsWith(" GALST"))
                    dt = dt.Replace(" GALST", "-06:00");
                else if (dt.EndsWith(" EDT"))
                    dt = dt.Replace(" EDT", "-05:00");
                else if (dt.EndsWith(" COST"))
                    dt = dt.Replace(" COST", "-05:00");
                else if (dt.EndsWith(" ACST"))
                    dt = dt.Replace(" ACST", "-05:00");
                else if (dt.EndsWith(" ECST"))
                    dt = dt.Replace(" ECST", "-05:00");
                else if (dt.EndsWith(" PEST"))
                    dt = dt.Replace(" PEST", "-05:00");
                else if (dt.EndsWith(" GMT-05:00"))
                    dt = dt.Replace(" GMT-05:00", "-05:00");
                else if (dt.EndsWith(" ADT"))
                    dt = dt.Replace(" ADT", "-04:00");
                else if (dt.EndsWith(" PYST"))
                    dt = dt.Replace(" PYST", "-04:00");
                else if (dt.EndsWith(" AMST"))
                    dt = dt.Replace(" AMST", "-04:00");
                else if (dt.EndsWith(" VEST"))
                    dt = dt.Replace(" VEST", "-04:00");
                else if (dt.EndsWith(" GYST"))
                    dt = dt.Replace(" GYST", "-04:00");
                else if (dt.EndsWith(" BOST"))
                    dt = dt.Replace(" BOST", "-04:00");
                else if (dt.EndsWith(" CLST"))
                    dt = dt.Replace(" CLST", "-04:00");
                else if (dt.EndsWith(" FKST"))
                    dt = dt.Replace(" FKST", "-04:00");
                else if (dt.EndsWith(" GMT-04:00"))
                    dt = dt.Replace(" GMT-04:00", "-04:00");
                else if (dt.EndsWith(" NDT"))
                    dt = dt.Replace(" NDT", "-03:00");
                else if (dt.EndsWith(" ARST"))
                    dt = dt.Replace(" ARST", "-03:00");
                else if (dt.EndsWith(" BRST"))
                    dt = dt.Replace(" BRST", "-03:00");
                else if (dt.EndsWith(" GFST"))
                    dt = dt.Replace(" GFST", "-03:00");
                else if (dt.EndsWith(" WGST"))
                    dt = dt.Replace(" WGST", "-03:00");
                else if (dt.EndsWith(" PMDT"))
                    dt = dt.Replace(" PMDT", "-03:00");
                else if (dt.EndsWith(" UYST"))
                    dt = dt.Replace(" UYST", "-03:00");
                else if (dt.EndsWith(" SRST"))
                    dt = dt.Replace(" SRST", "-03:00");
                else if (dt.EndsWith(" ROTST"))
                    dt = dt.Replace(" ROTST", "-03:00");
                else if (dt.EndsWith(" GMT-03:00"))
                    dt = dt.Replace(" GMT-03:00", "-03:00");
                else if (dt.EndsWith(" FNST"))
                    dt = dt.Replace(" FNST", "-02:00");
                else if (dt.EndsWith(" GDT"))
                    dt = dt.Replace(" GDT", "-02:00");
                else if (dt.EndsWith(" GMT-02:00"))
                    dt = dt.Replace(" GMT-02:00", "-02:00");
                else if (dt.EndsWith(" EGST"))
                    dt = dt.Replace(" EGST", "-01:00");
                else if (dt.EndsWith(" AZOST"))
                    dt = dt.Replace(" AZOST", "-01:00");
                else if (dt.EndsWith(" CVST"))
                    dt = dt.Replace(" CVST", "-01:00");
                else if (dt.EndsWith(" GMT-01:00"))
                    dt = dt.Replace(" GMT-01:00", "-01:00");

                /* 0 TIME ZONES */
                else if (dt.EndsWith(" GMT"))
                    dt = dt.Replace(" GMT", "");
                else if (dt.EndsWith(" GHST"))
                    dt = dt.Replace(" GHST", "");
                else if (dt.EndsWith(" WEST"))
                    dt = dt.Replace(" WEST", "");
                else if (dt.EndsWith(" SLST"))
                    dt = dt.Replace(" SLST", "");
                else if (dt.EndsWith(" IST"))
                    dt = dt.Replace(" IST", "");
                else if (dt.EndsWith(" GMT+00:00"))
                    dt = dt.Replace(" GMT+00:00", "");
                else if (dt.EndsWith(" UTC"))
                    dt = dt.Replace(" UTC", "");
                else if (dt.EndsWith(" BST"))
                    dt = dt.Replace(" BST", "");
                /* END 0 TIME ZONE */

                else if (dt.EndsWith(" CEST"))
                    dt = dt.Replace(" CEST", "+01:00");
                else if (dt.EndsWith(" WAST"))
                    dt = dt.Replace(" WAST", "+01:00");
                else if (dt.EndsWith(" GMT+01:00"))
                    dt = dt.Replace(" GMT+01:00", "+01:00");
                else if (dt.EndsWith(" MEST"))
                    dt = dt.Replace(" MEST", "+01:00");
                else if (dt.EndsWith(" EEST"))
                    dt = dt.Replace(" EEST", "+02:00");
                else if (dt.EndsWith(" CAST"))
                    dt = dt.Replace(" CAST", "+02:00");
                else if (dt.EndsWith(" SAST"))
                    dt = dt.Replace(" SAST", "+02:00");
                else if (dt.EndsWith(" IDT"))
                    dt = dt.Replace(" IDT", "+02:00");
                else if (dt.EndsWith(" GMT+02:00"))
                    dt = dt.Replace(" GMT+02:00", "+02:00");
                else if (dt.EndsWith(" EAST"))
                    dt = dt.Replace(" EAST", "+03:00");
                else if (dt.EndsWith(" SYOST"))
                    dt = dt.Replace(" SYOST", "+03:00");
                else if (dt.EndsWith(" ADT"))
                    dt = dt.Replace(" ADT", "+03:00");
                else if (dt.EndsWith(" GMT+03:00"))
                    dt = dt.Replace(" GMT+03:00", "+03:00");
                else if (dt.EndsWith(" MSD"))
                    dt = dt.Replace(" MSD", "+03:00");
                else if (dt.EndsWith(" VOLST"))
                    dt = dt.Replace(" VOLST", "+03:00");
                else if (dt.EndsWith(" GMT+03:07"))
                    dt = dt.Replace(" GMT+03:07", "+03:00");
                else if (dt.EndsWith(" IRDT"))
                    dt = dt.Replace(" IRDT", "+03:00");

                else if (dt.EndsWith(" AZST"))
                    dt = dt.Replace(" AZST", "+04:00");
                else if (dt.EndsWith(" GEST"))
                    dt = dt.Replace(" GEST", "+04:00");
                else if (dt.EndsWith(" AMST"))
                    dt = dt.Replace(" AMST", "+04:00");
                else if (dt.EndsWith(" GMT+04:00"))
                    dt = dt.Replace(" GMT+04:00", "+04:00");
                else if (dt.EndsWith(" SAMST"))
                    dt = dt.Replace(" SAMST", "+04:00");
                else if (dt.EndsWith(" SCST"))
                    dt = dt.Replace(" SCST", "+04:00");
                else if (dt.EndsWith(" MUST"))
                    dt = dt.Replace(" MUST", "+04:00");
                else if (dt.EndsWith(" REST"))
                    dt = dt.Replace(" REST", "+04:00");
                else if (dt.EndsWith(" AFST"))
                    dt = dt.Replace(" AFST", "+04:00");

                else if (dt.EndsWith(" AQTST"))
                    dt = dt.Replace(" AQTST", "+05:00");
                else if (dt.EndsWith(" TMST"))
                    dt = dt.Replace(" TMST", "+05:00");
                else if (dt.EndsWith(" TJST"))
                    dt = dt.Replace(" TJST", "+05:00");
                else if (dt.EndsWith(" PKST"))
                    dt = dt.Replace(" PKST", "+05:00");
                else if (dt.EndsWith(" ORAST"))
                    dt = dt.Replace(" ORAST", "+05:00");
                else if (dt.EndsWith(" UZST"))
                    dt = dt.Replace(" UZST", "+05:00");
                else if (dt.EndsWith(" YEKST"))
                    dt = dt.Replace(" YEKST", "+05:00");
                else if (dt.EndsWith(" GMT+05:00"))
                    dt = dt.Replace(" GMT+05:00", "+05:00");
                else if (dt.EndsWith(" TFST"))
                    dt = dt.Replace(" TFST", "+05:00");
                else if (dt.EndsWith(" MVST"))
                    dt = dt.Replace(" MVST", "+05:00");
                else if (dt.EndsWith(" IDT"))
                    dt = dt.Replace(" IDT", "+05:00");
                else if (dt.EndsWith(" NPST"))
                    dt = dt.Replace(" NPST", "+05:00");

                else if (dt.EndsWith(" MAWST"))
                    dt = dt.Replace(" MAWST", "+06:00");
                else if (dt.EndsWith(" VOSST"))
                    dt = dt.Replace(" VOSST", "+06:00");
                else if (dt.EndsWith(" ALMST"))
                    dt = dt.Replace(" ALMST", "+06:00");
                else if (dt.EndsWith(" KGST"))
                    dt = dt.Replace(" KGST", "+06:00");
                else if (dt.EndsWith(" BDST"))
                    dt = dt.Replace(" BDST", "+06:00");
                else if (dt.EndsWith(" NOVST"))
                    dt = dt.Replace(" NOVST", "+06:00");
                else if (dt.EndsWith(" OMSST"))
                    dt = dt.Replace(" OMSST", "+06:00");
                else if (dt.EndsWith(" QYZST"))
                    dt = dt.Replace(" QYZST", "+06:00");
                else if (dt.EndsWith(" BTST"))
                    dt = dt.Replace(" BTST", "+06:00");
                else if (dt.EndsWith(" GMT+06:00"))
                    dt = dt.Replace(" GMT+06:00", "+06:00");
                else if (dt.EndsWith(" IOST"))
                    dt = dt.Replace(" IOST", "+06:00");
                else if (dt.EndsWith(" MMST"))
                    dt = dt.Replace(" MMST", "+06:00");
                else if (dt.EndsWith(" CCST"))
                    dt = dt.Replace(" CCST", "+06:00");

                else if (dt.EndsWith(" DAVST"))
                    dt = dt.Replace(" DAVST", "+07:00");
                else if (dt.EndsWith(" ICST"))
                    dt = dt.Replace(" ICST", "+07:00");
                else if (dt.EndsWith(" HOVST"))
                    dt = dt.Replace(" HOVST", "+07:00");
                else if (dt.EndsWith(" WIST"))
                    dt = dt.Replace(" WIST", "+07:00");
                else if (dt.EndsWith(" KRAST"))
                    dt = dt.Replace(" KRAST", "+07:00");
                else if (dt.EndsWith(" GMT+07:00"))
                    dt = dt.Replace(" GMT+07:00", "+07:00");
                else if (dt.EndsWith(" CXST"))
                    dt = dt.Replace(" CXST", "+07:00");

                else if (dt.EndsWith(" WST"))
                    dt = dt.Replace(" WST", "+08:00");
                else if (dt.EndsWith(" BNST"))
                    dt = dt.Replace(" BNST", "+08:00");
                else if (dt.EndsWith(" CDT"))
                    dt = dt.Replace(" CDT", "+08:00");
                else if (dt.EndsWith(" HKST"))
                    dt = dt.Replace(" HKST", "+08:00");
                else if (dt.EndsWith(" IRKST"))
                    dt = dt.Replace(" IRKST", "+08:00");
                else if (dt.EndsWith(" MYST"))
                    dt = dt.Replace(" MYST", "+08:00");
                else if (dt.EndsWith(" CIST"))
                    dt = dt.Replace(" CIST", "+08:00");
                else if (dt.EndsWith(" PHST"))
                    dt = dt.Replace(" PHST", "+08:00");
                else if (dt.EndsWith(" SGST"))
                    dt = dt.Replace(" SGST", "+08:00");
                else if (dt.EndsWith(" CIST"))
                    dt = dt.Replace(" CIST", "+08:00");
                else if (dt.EndsWith(" ULAST"))
                    dt = dt.Replace(" ULAST", "+08:00");
                else if (dt.EndsWith(" GMT+08:00"))
                    dt = dt.Replace(" GMT+08:00", "+08:00");
                else if (dt.EndsWith(" CWST"))
                    dt = dt.Replace(" CWST", "+08:00");

                else if (dt.EndsWith(" CHOST"))
                    dt = dt.Replace(" CHOST", "+09:00");
                else if (dt.EndsWith(" TLST"))
                    dt = dt.Replace(" TLST", "+09:00");
                else if (dt.EndsWith(" EIST"))
                    dt = dt.Replace(" EIST", "+09:00");
                else if (dt.EndsWith(" KDT"))
                    dt = dt.Replace(" KDT", "+09:00");
                else if (dt.EndsWith(" JDT"))
                    dt = dt.Replace(" JDT", "+09:00");
                else if (dt.EndsWith(" YAKST"))
                    dt = dt.Replace(" YAKST", "+09:00");
                else if (dt.EndsWith(" GMT+09:00"))
                    dt = dt.Replace(" GMT+09:00", "+09:00");
                else if (dt.EndsWith(" PWST"))
                    dt = dt.Replace(" PWST", "+09:00");
                else if (dt.EndsWith(" CST"))
                    dt = dt.Replace(" CST", "-06:00");

                else if (dt.EndsWith(" EST"))
                    dt = dt.Replace(" EST", "-05:00");
                else if (dt.EndsWith(" DDUST"))
                    dt = dt.Replace(" DDUST", "+10:00");
                else if (dt.EndsWith(" SAKST"))
                    dt = dt.Replace(" SAKST", "+10:00");
                else if (dt.EndsWith(" VLAST"))
                    dt = dt.Replace(" VLAST", "+10:00");
                else if (dt.EndsWith(" GMT+10:00"))
                    dt = dt.Replace(" GMT+10:00", "+10:00");
                else if (dt.EndsWith(" ChDT"))
                    dt = dt.Replace(" ChDT", "+10:00");
                else if (dt.EndsWith(" PGST"))
                    dt = dt.Replace(" PGST", "+10:00");
                else if (dt.EndsWith(" TRUST"))
                    dt = dt.Replace(" TRUST", "+10:00");
                else if (dt.EndsWith(" LHST"))
                    dt = dt.Replace(" LHST", "+10:00");

                else if (dt.EndsWith(" MAGST"))
                    dt = dt.Replace(" MAGST", "+11:00");
                else if (dt.EndsWith(" GMT+11:00"))
                    dt = dt.Replace(" GMT+11:00", "+11:00");
                else if (dt.EndsWith(" VUST"))
                    dt = dt.Replace(" VUST", "+11:00");
                else if (dt.EndsWith(" SBST"))
                    dt = dt.Replace(" SBST", "+11:00");
                else if (dt.EndsWith(" KOSST"))
                    dt = dt.Replace(" KOSST", "+11:00");
                else if (dt.EndsWith(" NCST"))
                    dt = dt.Replace(" NCST", "+11:00");
                else if (dt.EndsWith(" PONST"))
                    dt = dt.Replace(" PONST", "+11:00");
                else if (dt.EndsWith(" NFST"))
                    dt = dt.Replace(" NFST", "+11:00");

                else if (dt.EndsWith(" NZDT"))
                    dt = dt.Replace(" NZDT", "+12:00");
                else if (dt.EndsWith(" ANAST"))
                    dt = dt.Replace(" ANAST", "+12:00");
                else if (dt.EndsWith(" PETST"))
                    dt = dt.Replace(" PETST", "+12:00");
                else if (dt.EndsWith(" GMT+12:00"))
                    dt = dt.Replace(" GMT+12:00", "+12:00");
                else if (dt.EndsWith(" MHST"))
                    dt = dt.Replace(" MHST", "+12:00");
                else if (dt.EndsWith(" FJST"))
                    dt = dt.Replace(" FJST", "+12:00");
                else if (dt.EndsWith(" TVST"))
                    dt = dt.Replace(" TVST", "+12:00");
                else if (dt.EndsWith(" NRST"))
                    dt = dt.Replace(" NRST", "+12:00");
                else if (dt.EndsWith(" GILST"))
                    dt = dt.Replace(" GILST", "+12:00");
                else if (dt.EndsWith(" WAKST"))
                    dt = dt.Replace(" WAKST", "+12:00");
                else if (dt.EndsWith(" WFST"))
                    dt = dt.Replace(" WFST", "+12:00");
                else if (dt.EndsWith(" CHADT"))
                    dt = dt.Replace(" CHADT", "+12:00");

                else if (dt.EndsWith(" GMT+13:00"))
                    dt = dt.Replace(" GMT+13:00", "+13:00");
                else if (dt.EndsWith(" PHOST"))
                    dt = dt.Replace(" PHOST", "+13:00");
                else if (dt.EndsWith(" TOST"))
                    dt = dt.Replace(" TOST", "+13:00");

                else if (dt.EndsWith(" GMT+14:00"))
                    dt = dt.Replace(" GMT+14:00", "+14:00");
                else if (dt.EndsWith(" LINST"))
                    dt = dt.Replace(" LINST", "+14:00");

                else if (dt.LastIndexOf(" ") > 0)
                    dt = dt.Substring(0, dt.LastIndexOf(" "));


            // Zero-offset labels are removed outright, and any other unrecognised trailing word is
            // cut off at the last space. Both cases reach Parse as a time with no offset.
            try
            {
                // DateTime.Parse reads the text by the current culture. With a numeric offset, it
                // converts the instant to this machine's local time; without one, it keeps the
                // clock reading as written. A FormatException on unreadable text is swallowed
                // below, which leaves the fallback value in place.
                retVal = DateTime.Parse(dt);
            }
            catch (Exception) { }
            return retVal;
        }


        /// <summary>
        /// parseXml calls this with a value already converted by dateTimeFromJavaXml, and no check
        /// is made here.
        /// </summary>
        public void setCreateDate(DateTime createDate)
        {
            this.createDate = createDate;
        }

        /// <summary>
        /// Accepts any string, including an empty one; validate is where an empty id is rejected.
        /// </summary>
        public void setEventId(string eventId)
        {
            this.eventId = eventId;
        }

        /// <summary>
        /// Overwrites the source id with no check. validate rejects null or empty, and
        /// appendElement leaves such a value out of the XML.
        /// </summary>
        public void setSourceAccountId(string sourceAccountId)
        {
            this.sourceAccountId = sourceAccountId;
        }

        /// <summary>
        /// No check is made here, and validate does not look at the target id either.
        /// </summary>
        public void setTargetAccountId(string targetAccountId)
        {
            this.targetAccountId = targetAccountId;
        }


        /**
         * Verify the event is valid and appropriately populated with expected data.
         * Return null if the event is valid, or an error String if it is not.
         * 
         * Note: This is currently only used on events received by the broker.
         *       Efficiency should not be a concern...
         */
        public string validate()
        {
            // The checks run in order and the first failure is returned. An event missing both ids
            // therefore reports only the event identifier message.
            if (eventId == null || eventId.Length == 0)
                return "Invalid event identifier.";

            if (sourceAccountId == null || sourceAccountId.Length == 0)
                return "Invalid source account identifier.";

            // Null means valid, so callers must test for null rather than for an empty string.
            return null;
        }
    }
}
