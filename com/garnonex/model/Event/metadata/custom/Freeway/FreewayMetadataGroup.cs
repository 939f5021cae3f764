/*
 * Holds one fixed-name metadata group: a special instruction plus three numbered analysis-code
 * slots, each with a name and a value. addMetadataToGroup reads incoming metadata into these
 * private fields by matching exact metadata and attribute names. getAdditionalMetadataList writes
 * the fields back out under the same names, so the two methods mirror each other. The static
 * helpers recognise a generic IMetadataGroup by its group name and copy it into a new instance of
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garnonex.model.Event.metadata.impl;
using com.garnonex.model.Event.metadata;



namespace com.garnonex.model.Event.metadata.custom.Freeway
{
    public class FreewayMetadataGroup : BaseMetadataGroup
    {
        /// <summary>
        /// Group identity rests on this string alone: getGroupName returns it and
        /// isFreewayMetadataGroup compares against it.
        /// </summary>
        public static string FreewayGroupName = "GarveNo_Metadata";
        /// <summary>
        /// Starts as an empty string, but addMetadataToGroup stores whatever getMetadataValue
        /// returns, so it is not guaranteed to stay non-null.
        /// </summary>
        private string m_SpecialInstruction = "";

        #region IMetadataGroup Members

        public override string getGroupName()
        {
            return FreewayGroupName;
        }

        /// <summary>
        /// The argument is ignored, so every instance keeps reporting FreewayGroupName and passes
        /// isFreewayMetadataGroup.
        /// </summary>
        public override void setGroupName(string groupName)
        {
            ; // group name is fixed from here
        }

        #endregion

        public String getSpecialInstruction()
        {
            return m_SpecialInstruction;
        }
        public void setSpecialInstruction(string specialInstruction)
        {
            m_SpecialInstruction = specialInstruction;
        }

        /// <summary>
        /// All six fields default to empty strings, so a slot that was never filled still exports
        /// as an empty name and value.
        /// </summary>
        private string m_AnalysisCode1_Name = "";
        private string m_AnalysisCode1_Value = "";
        private string m_AnalysisCode2_Name = "";
        private string m_AnalysisCode2_Value = "";
        private string m_AnalysisCode3_Name = "";
        private string m_AnalysisCode3_Value = "";

		// num is 1-based
        public string getAnalysisCodeName(int num)
        {
            // Only slots 1 to 3 exist; for example getAnalysisCodeName(0) or
            // getAnalysisCodeName(4) returns "" rather than throwing.
            if(num == 1)
                return m_AnalysisCode1_Name;
            else if (num == 2)
                return m_AnalysisCode2_Name;
            else if (num == 3)
                return m_AnalysisCode3_Name;
            else
                return "";
        }
        /// <summary>
        /// An out-of-range num such as 4 falls into the empty else branch and changes nothing.
        /// </summary>
        public void setAnalysisCodeName(string input, int num)
        {
            if (num == 1)
                m_AnalysisCode1_Name = input;
            else if (num == 2)
                m_AnalysisCode2_Name = input;
            else if (num == 3)
                m_AnalysisCode3_Name = input;
            else
                ;
        }
        public string getAnalysisCodeValue(int num)
        {
            if (num == 1)
                return m_AnalysisCode1_Value;
            else if (num == 2)
                return m_AnalysisCode2_Value;
            else if (num == 3)
                return m_AnalysisCode3_Value;
            else
                return "";
        }
        public void setAnalysisCodeValue(string input, int num)
        {
            if (num == 1)
                m_AnalysisCode1_Value = input;
            else if (num == 2)
                m_AnalysisCode2_Value = input;
            else if (num == 3)
                m_AnalysisCode3_Value = input;
            else
                ;
        }

        /// <summary>
        /// This overload sets a slot's name and value together; an out-of-range num leaves both
        /// untouched.
        /// </summary>
        public void setAnalysisCodeValue(int num, string name, string value)
        {
            if (num == 1)
            {
                m_AnalysisCode1_Name  = name;
                m_AnalysisCode1_Value = value;
            }
            else if (num == 2)
            {
                m_AnalysisCode2_Name = name;
                m_AnalysisCode2_Value = value;
            }
            else if (num == 3)
            {
                m_AnalysisCode3_Name = name;
                m_AnalysisCode3_Value = value;
            }
            else
                ;
        }

        /// <summary>
        /// Always returns four entries in a fixed order: SpecialInstruction as a plain value, then
        /// AnalysisCode1 to AnalysisCode3. Empty slots are included as well.
        /// </summary>
        public override List<IMetadata> getAdditionalMetadataList()
        {
            List<IMetadata> list = new List<IMetadata>();
            {
                Metadata data = new Metadata();

                data.setMetadataName("SpecialInstruction");
                data.setMetadataValue(m_SpecialInstruction);
                list.Add(data);
            }
            {
                Metadata data = new Metadata();

                // The metadata name and the "name" and "value" attribute keys must stay identical
                // to the strings addMetadataToGroup matches, or the exported data will not load
                // back.
                data.setMetadataName("AnalysisCode1");
                {
                    data.addAttribute("name", m_AnalysisCode1_Name);
                    data.addAttribute("value", m_AnalysisCode1_Value);
                }
                list.Add(data);
            }
            {
                Metadata data = new Metadata();

                data.setMetadataName("AnalysisCode2");
                {
                    data.addAttribute("name", m_AnalysisCode2_Name);
                    data.addAttribute("value", m_AnalysisCode2_Value);
                }
                list.Add(data);
            }
            {
                Metadata data = new Metadata();

                data.setMetadataName("AnalysisCode3");
                {
                    data.addAttribute("name", m_AnalysisCode3_Name);
                    data.addAttribute("value", m_AnalysisCode3_Value);
                }
                list.Add(data);
            }
            return list;
        }

        public static bool isFreewayMetadataGroup(IMetadataGroup metadataGroup)
        {
            // The null check guards the group name only; a null metadataGroup throws when
            // getGroupName is called. The string comparison is exact and case-sensitive.
            if(metadataGroup.getGroupName() != null &&
                metadataGroup.getGroupName().Equals(FreewayGroupName))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns null for a group with any other name, so callers must check the result before
        /// using it.
        /// </summary>
        public static FreewayMetadataGroup convert2FreewayMetadataGroup(IMetadataGroup metadataGroup)
        {
            if(isFreewayMetadataGroup(metadataGroup))
            {
                FreewayMetadataGroup newMetadataGroup = new FreewayMetadataGroup();
                // The copy is made into a fresh instance, so the group passed in is left as it
                // was.
                newMetadataGroup.transferFrom(metadataGroup);
                return newMetadataGroup;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The branch is chosen by exact metadata name. For the analysis-code entries, only the
        /// attributes are read and any metadata value is ignored.
        /// </summary>
        public override void addMetadataToGroup(IMetadata metadata)
        {
            if (metadata.getMetadataName() != null && metadata.getMetadataName().Equals("SpecialInstruction"))
            {
                m_SpecialInstruction = metadata.getMetadataValue();
                return;
            }
            else if (metadata.getMetadataName() != null && metadata.getMetadataName().Equals("AnalysisCode1"))
            {
                foreach (com.garnonex.model.Event.metadata.IAttribute attribute in metadata.getAttributes())
                {
                    // If an entry carries two "name" attributes, the later one wins because each
                    // match overwrites the field.
                    if (attribute.getName() != null && attribute.getName().Equals("name"))
                    {
                        m_AnalysisCode1_Name = attribute.getValue();
                        continue;
                    }
                    if (attribute.getName() != null && attribute.getName().Equals("value"))
                    {
                        m_AnalysisCode1_Value = attribute.getValue();
                        continue;
                    }
                }
                // An attribute that is missing from the entry leaves the field's previous content
                // in place. For example, an AnalysisCode1 with only a "name" attribute keeps the
                // old value.
                return;
            }
            else if (metadata.getMetadataName() != null && metadata.getMetadataName().Equals("AnalysisCode2"))
            {
                foreach (com.garnonex.model.Event.metadata.IAttribute attribute in metadata.getAttributes())
                {
                    if (attribute.getName() != null && attribute.getName().Equals("name"))
                    {
                        m_AnalysisCode2_Name = attribute.getValue();
                        continue;
                    }
                    if (attribute.getName() != null && attribute.getName().Equals("value"))
                    {
                        m_AnalysisCode2_Value = attribute.getValue();
                        continue;
                    }
                }
                return;
            }
            else if (metadata.getMetadataName() != null && metadata.getMetadataName().Equals("AnalysisCode3"))
            {
                foreach (com.garnonex.model.Event.metadata.IAttribute attribute in metadata.getAttributes())
                {
                    if (attribute.getName() != null && attribute.getName().Equals("name"))
                    {
                        m_AnalysisCode3_Name = attribute.getValue();
                        continue;
                    }
                    if (attribute.getName() != null && attribute.getName().Equals("value"))
                    {
                        m_AnalysisCode3_Value = attribute.getValue();
                        continue;
                    }
                }
                return;
            }
            else
            {
                // Metadata with any other name, or with a null name, is dropped silently and is
                // not kept anywhere in this group.
                ;
            }
        }
    }
}
