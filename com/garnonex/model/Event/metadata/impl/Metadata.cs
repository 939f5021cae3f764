/*
 * One named metadata entry with an optional text value and a list of name/value attributes.
 * JobMetadata.FromXML builds these from XML elements, and JobMetadata.toXml writes them back as
 * elements.
 */
using System.Collections.Generic;

namespace com.garnonex.model.Event.metadata.impl
{
    public class Metadata : IMetadata
    {

        private string m_matadata_name;

        private string m_metadata_value;

        /// <summary>
        /// The list starts empty, so addAttribute works without an earlier call to setAttributes.
        /// </summary>
        private List<IAttribute> m_attributes = new List<IAttribute>();


        public Metadata()
        {
        }

        /**
         * To make a copy of this metadata
         * @param metadata
         */
        public Metadata(IMetadata metadata)
        {
            // Copies the name and value, then rebuilds each attribute through addAttribute. The
            // copy therefore gets its own list filled with new Attr objects.
            setMetadataName(metadata.getMetadataName());
            setMetadataValue(metadata.getMetadataValue());

            foreach (IAttribute att in metadata.getAttributes())
            {
                addAttribute(att);
            }
        }

        public string getMetadataName()
        {
            return m_matadata_name;
        }

        public void setMetadataName(string metadata_name)
        {
            m_matadata_name = metadata_name;
        }

        public string getMetadataValue()
        {
            return m_metadata_value;
        }

        public void setMetadataValue(string metadata_value)
        {
            m_metadata_value = metadata_value;
        }

        public List<IAttribute> getAttributes()
        {
            return m_attributes;
        }

        public void setAttributes(List<IAttribute> attributes)
        {
            // Stores the given list by reference, so later addAttribute calls append to the
            // caller's list.
            m_attributes = attributes;
        }

        public void addAttribute(IAttribute attribute)
        {
            // Stores a new Attr built from the name and value, not the passed object itself.
            m_attributes.Add((IAttribute)new Attr( attribute.getName(), attribute.getValue()));
        }

        public void addAttribute(string attribute_name, string attribute_value)
        {
            Attr attribute = new Attr(attribute_name, attribute_value);
            m_attributes.Add(attribute);
        }

    }
}
