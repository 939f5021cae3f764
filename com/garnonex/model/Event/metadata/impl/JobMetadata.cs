/*
 * Holds descriptive data about a translation job and converts it to and from an XML element named
 * CTT_TranslationJob. Callers fill it through setters that return the same object, so calls can be
 * chained, or get one back from FromXML. toXml writes the scalar fields as attributes of that
 * root, the description as a Description child, and each metadata group as a child element holding
 * its metadata entries as grandchildren. FromXML reads the same layout back into BaseMetadataGroup
 * and Metadata objects. Both directions report their failures as MetadataException.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using com.garnonex.model.Event.metadata.impl;

namespace com.garnonex.model.Event.metadata.impl
{
    /// <summary>
    /// Setters store values as given and check nothing. The only checks on required values run in
    /// FromXML while it parses.
    /// </summary>
    public class JobMetadata : IJobMetadata
    {

        /// <summary>
        /// Id and name are always written as attributes by toXml, and FromXML requires both
        /// attributes to be present.
        /// </summary>
        private string mJobId;
        private string mJobName;
        /// <summary>
        /// Optional text fields start as null, and toXml omits an attribute while its value is
        /// null. FromXML instead sets them to empty strings when the attribute is absent, because
        /// XmlElement.GetAttribute returns an empty string for a missing attribute.
        /// </summary>
        private string mPoReference = null;
        private string mProducerId = null;
        private string mDescription = null;

        /// <summary>
        /// Extra metadata groups, serialized as child elements of the root. This field is never
        /// null: it starts as an empty list, and setAdditionalMetadataGroups replaces it only with
        /// a non-null list.
        /// </summary>
        private List<IMetadataGroup> m_additionalMetadataGroupList = new List<IMetadataGroup>();

        /// <summary>
        /// assetTaskCount is a required attribute that FromXML parses as an int. supportAssetCount
        /// falls back to 0 there when its attribute is missing or empty.
        /// </summary>
        private int mAssetTaskCount;
        private int mSupportAssetCount;
        private string mClient = null;
        private string mCreator = null;
        private string mCreatorContact = null;
        /// <summary>
        /// Dates are kept as plain strings and written through AbsEvent.removeControlChars like the
        /// other text fields. No date parsing or format check takes place in this class.
        /// </summary>
        private string mStartDate = null;
        private string mDueDate = null;

        public JobMetadata()
        {
        }

        //string
        public string getJobId()
        {
            return mJobId;
        }

        /// <summary>
        /// Returns this object, so calls can be chained on the returned IJobMetadata. The same
        /// pattern holds for every setter here except setAdditionalMetadataGroups.
        /// </summary>
        public IJobMetadata setJobId(string jobId)
        {
            mJobId = jobId;
            return this;
        }

        //jobName
        public string getJobName()
        {
            return mJobName;
        }

        public IJobMetadata setJobName(string jobName)
        {
            mJobName = jobName;
            return this;
        }

        //poReference
        public string getPoReference()
        {
            return mPoReference;
        }

        public IJobMetadata setPoReference(string poReference)
        {
            mPoReference = poReference;
            return this;
        }

        //producerId
        public string getProducerId()
        {
            return mProducerId;
        }

        public IJobMetadata setProducerId(string producerId)
        {
            mProducerId = producerId;
            return this;
        }

        //description
        public string getDescription()
        {
            return mDescription;
        }

        public IJobMetadata setDescription(string description)
        {
            mDescription = description;
            return this;
        }

        //additionalMetadataGroups
        public List<IMetadataGroup> getAdditionalMetadataGroups()
        {
            // Returns the live list, not a copy, so changes the caller makes to it alter what
            // toXml writes.
            return m_additionalMetadataGroupList;
        }

        /// <summary>
        /// Keeps the caller's list by reference, so later edits to that list show up here. A null
        /// argument empties the current list instead of storing null. If that current list came
        /// from an earlier caller, that caller's list is emptied as well.
        /// </summary>
        public void setAdditionalMetadataGroups(
                 List<IMetadataGroup> additionalMetadataGroupList)
        {
            if(additionalMetadataGroupList != null)
            {
                m_additionalMetadataGroupList = additionalMetadataGroupList;
            }
            else
            {
                m_additionalMetadataGroupList.Clear();
            }
        }

        /// <summary>
        /// Appends to whichever list is current, without checking for repeated groups. A group
        /// added twice is serialized twice.
        /// </summary>
        public IJobMetadata addMetadataGroup(IMetadataGroup metadataGroup)
        {
            m_additionalMetadataGroupList.Add(metadataGroup);
            return this;
        }

        //assetTaskCount
        public int getAssetTaskCount()
        {
            return mAssetTaskCount;
        }
        
        public IJobMetadata setAssetTaskCount(int assetTaskCount)
        {
            mAssetTaskCount = assetTaskCount;
            return this;
        }
        
        //supportAssetCount

        public int getSupportAssetCount()
        {
            return mSupportAssetCount;
        }

        public IJobMetadata setSupportAssetCount(int supportAssetCount)
        {
            mSupportAssetCount = supportAssetCount;
            return this;
        }


        //client

        public string getClient()
        {
            return mClient;
        }
        
        public IJobMetadata setClient(string client)
        {
            this.mClient = client;
            return this;
        }

        //creator

        public string getCreator()
        {
            return mCreator;
        }
        
        public IJobMetadata setCreator(string creator)
        {
            mCreator = creator;
            return this;
        }

        //creatorContact

        public string getCreatorContact()
        {
            return mCreatorContact;
        }
        
        public IJobMetadata setCreatorContact(string creatorContact)
        {
            mCreatorContact = creatorContact;
            return this;
        }

        //startDate

        public string getStartDate()
        {
            return mStartDate;
        }

        public IJobMetadata setStartDate(string startDate)
        {
            mStartDate = startDate;
            return this;
        }

        //dueDate

        public string getDueDate()
        {
            return mDueDate;
        }

        public IJobMetadata setDueDate(string dueDate)
        {
            mDueDate = dueDate;
            return this;
        }


        /// <summary>
        /// Static counterpart of toXml. It dereferences its argument directly, so a null argument
        /// throws NullReferenceException before any MetadataException wrapping happens.
        /// </summary>
        public static string toXML(JobMetadata jobMetadata)
        {
            return jobMetadata.toXml();
        }

        /// <summary>
        /// Walks the groups in list order and stops at the first one that outputGroup reports as
        /// transferable. That group's data is moved into outputGroup, which is changed in place and
        /// returned. When the list is empty or no group matches, transferFrom is never called and
        /// null is returned.
        /// </summary>
        public IMetadataGroup getMetadataGroup(IMetadataGroup outputGroup)
        {
            foreach (IMetadataGroup metadataGroup in m_additionalMetadataGroupList)
            {
                if (outputGroup.isTransferableFrom(metadataGroup))
                {
                    outputGroup.transferFrom(metadataGroup);
                    return outputGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds an XmlDocument in memory, then writes it to a string with indentation. Example:
        /// id "J1", name "Demo", counts 2 and 0, and one group customData holding metadata freeText
        /// with value "hi" give a CTT_TranslationJob element with id, name, assetTaskCount and
        /// supportAssetCount attributes. Its customData child contains a freeText element with the
        /// text hi.
        /// </summary>
        public string toXml()
        {
            string xml = null;

            try
            {
                XmlDocument objdocument = new XmlDocument();

                // Add root element
                XmlElement elementTranslationJob = 
                           objdocument.CreateElement("CTT_TranslationJob");

                // Add attributes
                elementTranslationJob.SetAttribute(
                       "id", AbsEvent.removeControlChars(getJobId()));
                elementTranslationJob.SetAttribute(
                       "name", AbsEvent.removeControlChars(getJobName()));
                // The counts are always written with int.ToString, so 0 appears as "0" and FromXML
                // can parse it back.
                elementTranslationJob.SetAttribute(
                       "assetTaskCount", getAssetTaskCount().ToString());
                elementTranslationJob.SetAttribute(
                       "supportAssetCount", getSupportAssetCount().ToString());

                // Each optional attribute appears only when its value is non-null. An empty string
                // still produces an empty attribute, which matters for objects that came from
                // FromXML.
                if (null != getPoReference())
                {
                    elementTranslationJob.SetAttribute(
                         "poReference",AbsEvent.removeControlChars(getPoReference()));
                }
                if (null != getProducerId())
                {
                    elementTranslationJob.SetAttribute(
                            "producerId",AbsEvent.removeControlChars(getProducerId()));
                }

                if (null != getClient() )
                {
                    elementTranslationJob.SetAttribute(
                          "client", AbsEvent.removeControlChars(getClient()));
                }

                if (null != getCreator() )
                {
                    elementTranslationJob.SetAttribute(
                         "creator",AbsEvent.removeControlChars(getCreator()));
                }

                if (null != getCreatorContact() )
                {
                    elementTranslationJob.SetAttribute(
                         "creatorContact",AbsEvent.removeControlChars(getCreatorContact()));
                }

                if (null != getStartDate() )
                {
                    elementTranslationJob.SetAttribute(
                             "startDate", AbsEvent.removeControlChars(getStartDate()));
                }

                if (null != getDueDate() )
                {
                    elementTranslationJob.SetAttribute(
                            "dueDate", AbsEvent.removeControlChars(getDueDate()));
                }

                // description
                if (null != getDescription())
                {
                    // The description goes into a child element rather than an attribute. Text set
                    // through InnerText is escaped on output, so characters such as < and &
                    // survive the round trip.
                    XmlElement descriptionElement = objdocument.CreateElement("Description");
                    descriptionElement.InnerText = AbsEvent.removeControlChars(getDescription());
                    elementTranslationJob.AppendChild(descriptionElement);
                }

                //  BaseMetadataGroup
                foreach (IMetadataGroup metadataGroup 
                               in getAdditionalMetadataGroups())
                {
                    // For example: customData, transactionData, ReceiverData
                    XmlElement groupElement = objdocument.CreateElement(
                                    metadataGroup.getGroupName());

                    //Add 
                    foreach (IAttribute att in metadataGroup.getGroupAttributes())
                    {
                        // Group attributes are copied in list order. SetAttribute with a name that
                        // is already present overwrites the earlier value, so only the last
                        // duplicate survives.
                        groupElement.SetAttribute(
                                   AbsEvent.removeControlChars(att.getName()), 
                                   AbsEvent.removeControlChars(att.getValue()));
                    }

                    //Add for Metadata
                    foreach (IMetadata metadata in metadataGroup.getAdditionalMetadataList())
                    {
                        // For example: freeText, transactionReference etc.
                        XmlElement metadataElement = objdocument.CreateElement(
                            AbsEvent.removeControlChars(metadata.getMetadataName()));

                        foreach (IAttribute att in metadata.getAttributes())
                        {
                            metadataElement.SetAttribute(
                                    AbsEvent.removeControlChars(att.getName()), 
                                    AbsEvent.removeControlChars(att.getValue()));
                        }

                        //TakeNote : this check result:
                        //       <description></description>
                        //       <projectReference></projectReference> ...
                        //
                        if (!string.IsNullOrEmpty(metadata.getMetadataValue()))
                        {
                            metadataElement.InnerText = 
                                     AbsEvent.removeControlChars(metadata.getMetadataValue());
                        }

                        // Each metadata element is attached only after its attributes and text are
                        // set, so the entries appear under their group in list order.
                        groupElement.AppendChild(metadataElement);
                    }

                    //finish
                    elementTranslationJob.AppendChild(groupElement);
                }

            
                // Elements made by CreateElement are not part of the document until appended. The
                // root is therefore attached here, once all of its children exist.
                objdocument.AppendChild(elementTranslationJob);

                // Convert to string
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                // Output uses two-space indentation and CRLF line breaks.
                settings.Indent = true;
                settings.IndentChars = "  ";
                settings.NewLineChars = "\r\n";
                settings.Encoding = System.Text.Encoding.UTF8;
                // With Replace, line breaks inside text content are written as CRLF. Line breaks
                // in attribute values are written as character references, so they survive a later
                // parse.
                settings.NewLineHandling = NewLineHandling.Replace;

                // Disposing the writer flushes it into the StringBuilder, which is why sb is read
                // only after the using block ends.
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    objdocument.Save(writer);
                }
                xml = sb.ToString();
            }
            catch (Exception ex)
            {
                // The job id, name and producer id are attached for context, and the original
                // exception is kept as the inner exception.
                throw new MetadataException(ex.Message, mJobId, mJobName, mProducerId, ex);
            }

            return xml;
        }


        /// <summary>
        /// Parses a string in the layout toXml produces. Any failure, including the
        /// MetadataException thrown inside for a missing id, name or assetTaskCount, reaches the
        /// catch below. There it is rethrown as a new MetadataException whose message contains the
        /// whole input string.
        /// </summary>
        public static JobMetadata FromXML(string xmlString)
        {
            JobMetadata result = null;
            try
            {
                // Load string to XmlDocument
                XmlDocument objDoc = new XmlDocument();
                // With no resolver set, LoadXml does not fetch external entities or DTDs that the
                // input refers to.
                objDoc.XmlResolver = null;
                objDoc.LoadXml(xmlString);

                XmlNodeList jobNodeList = 
                      objDoc.GetElementsByTagName("CTT_TranslationJob");
                // GetElementsByTagName searches all descendants in document order. The root may
                // therefore be a wrapper element, and only the first CTT_TranslationJob is read.
                if (jobNodeList.Count >= 1)
                {
                    XmlNode jobNode = jobNodeList[0];
                    if ( jobNode.NodeType == XmlNodeType.Element )
                    {
                        XmlElement jobElement = (XmlElement)jobNode;
                        // Only the presence of id, name and assetTaskCount is checked, not their
                        // content, so id="" passes. Every other attribute is optional.
                        if (!jobElement.HasAttribute("id"))
                        {
                            throw new MetadataException( 
                                "Failed to get JobMetadata object nfrom passed string. " + 
                                "Error:Can't find [id] attribute from CTT_TranslationJob node.");
                        }
                        if (!jobElement.HasAttribute("name"))
                        {
                            throw new MetadataException(
                                "Failed to get JobMetadata object nfrom passed string. " + 
                                "Error:Can't find [name] attribute from CTT_TranslationJob node.");
                        }
                        if (!jobElement.HasAttribute("assetTaskCount"))
                        {
                            throw new MetadataException(
                                "Failed to get JobMetadata object nfrom passed string. " + 
                                "Error:Can't find [assetTaskCount] attribute from CTT_TranslationJob node.");
                        }

                        //1. Derived value
                        result = new JobMetadata();
                        string strId = jobElement.GetAttribute("id");
                        string strName = jobElement.GetAttribute("name");
                        // int.Parse throws for text such as "" or "two", and the catch below wraps
                        // that FormatException.
                        int assetTaskCount = int.Parse(
                                  jobElement.GetAttribute("assetTaskCount"));

                        // Missing optional attributes come back as empty strings, not null. A
                        // parsed object passed to toXml again therefore writes them out as empty
                        // attributes.
                        string strPoReference = jobElement.GetAttribute("poReference");
                        string strProducerId = jobElement.GetAttribute("producerId");

                        string strClient = jobElement.GetAttribute("client");
                        string strCreator = jobElement.GetAttribute("creator");
                        string strCreatorContact = jobElement.GetAttribute("creatorContact");
                        string strStartDate = jobElement.GetAttribute("startDate");
                        string strDueDate = jobElement.GetAttribute("dueDate");
                        string supportAssetCountString = 
                              jobElement.GetAttribute("supportAssetCount");

                        // A missing or empty supportAssetCount gives 0. A present but non-numeric
                        // value throws and is wrapped.
                        int supportAssetCount = 0;
                        if (!string.IsNullOrEmpty(supportAssetCountString))
                        {
                            supportAssetCount = int.Parse(supportAssetCountString);
                        }

                        result.setJobId(strId);
                        result.setJobName(strName);
                        result.setAssetTaskCount(assetTaskCount);
                        result.setSupportAssetCount(supportAssetCount);

                        result.setPoReference(strPoReference);
                        result.setProducerId(strProducerId);
                        result.setClient(strClient);
                        result.setCreator(strCreator);
                        result.setCreatorContact(strCreatorContact);
                        result.setStartDate(strStartDate);
                        result.setDueDate(strDueDate);

                        List<IMetadataGroup> additionalMetadataGroups = 
                                                       new List<IMetadataGroup>();

                        // Get sub elements
                        XmlNodeList childNodeList = jobElement.ChildNodes;
                        // Only element children are used. Whitespace text, comments and other node
                        // types between them are skipped.
                        for (int i = 0; i < childNodeList.Count; i++)
                        {
                            XmlNode childNode = childNodeList[i];
                            if ( childNode.NodeType == XmlNodeType.Element )
                            {
                                XmlElement childElement = (XmlElement)childNode;

                                // The name match is case-sensitive, so a child named description
                                // becomes a metadata group instead. If several Description
                                // children exist, the last one read wins.
                                if ("Description".Equals(childElement.Name))
                                {
                                    result.setDescription(childElement.InnerText);
                                }
                                else 
                                {
                                    //jobMetadataGroup - BaseMetadataGroup
                                    BaseMetadataGroup jobMetadataGroup = 
                                                      new BaseMetadataGroup();
                                    // Every other child element becomes a group named after the
                                    // element. For example, <customData a="1"> gives group
                                    // customData with attribute a=1.
                                    jobMetadataGroup.setGroupName(childElement.Name);

                                    // Derived attributes
                                    XmlAttributeCollection attributeCollection = 
                                                 childElement.Attributes;
                                    for (int j = 0; j < attributeCollection.Count; j++)
                                    {
                                        //Add to jobMetadataGroup
                                        jobMetadataGroup.addAttributeToGroup(
                                                  new Attr (
                                                     attributeCollection[j].Name, 
                                                     attributeCollection[j].Value));
                                    }

                                    // Derived child nodes
                                    XmlNodeList childElementList = 
                                              childElement.ChildNodes;
                                    // Each element grandchild becomes one Metadata entry. Text
                                    // placed directly inside the group element is dropped.
                                    for (int k = 0; k < childElementList.Count; k++)
                                    {
                                        XmlNode childElementNode = childElementList[k];
                                        if ( childElementNode.NodeType == XmlNodeType.Element )
                                        {
                                            XmlElement childElementElement = 
                                                           (XmlElement)childElementNode;

                                            Metadata childMetadata = new Metadata();
                                            childMetadata.setMetadataName( 
                                                    childElementElement.Name);

                                            //Add to childMetadata
                                            XmlAttributeCollection att = 
                                                            childElementElement.Attributes;
                                            for (int l = 0; l < att.Count; l++)
                                            {
                                                childMetadata.addAttribute(
                                                        att[l].Name, att[l].Value);
                                            }
                                            // InnerText joins all text below the element, so any
                                            // markup nested deeper than this level is flattened
                                            // into one value.
                                            childMetadata.setMetadataValue(
                                                     childElementElement.InnerText);

                                            jobMetadataGroup.
                                               addMetadataToGroup(childMetadata);
                                        }
                                    }

                                    //finish add to list
                                    additionalMetadataGroups.Add(jobMetadataGroup);

                                }
                            }
                        }
                        // The groups are set once, after the loop, and replace the object's
                        // initial empty list.
                        result.setAdditionalMetadataGroups(
                                   additionalMetadataGroups);

                    }
                }
                else
                {
                    // This is thrown inside the try, so it is also caught and rewrapped below.
                    throw new MetadataException( 
                       "Failed to get JobMetadata object from passed string. " + 
                       "Error:Can't find CTT_TranslationJob node.");
                }

            }
            catch (Exception ex)
            {
                throw new MetadataException("Cannot load XML from string: " + 
                                            xmlString, ex);
            }
            return result;
        }

    }
}
