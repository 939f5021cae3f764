/*
 * A metadata group that reuses Metadata's name and attribute list as its group name and group
 * attributes, and adds a separate list of nested metadata. transferFrom merges another group into
 * this one only when both group names match exactly.
 */
using System;
using System.Collections.Generic;

namespace com.garnonex.model.Event.metadata.impl
{
    public class BaseMetadataGroup : Metadata, IMetadataGroup
    {
        private List<IMetadata> m_additionalMetadataList = new List<IMetadata>();
        public virtual string getGroupName()
        {
            return this.getMetadataName();
        }

        public virtual void setGroupName(string groupName)
        {
            // A null name is stored as an empty string, so getGroupName then returns "".
            this.setMetadataName(groupName == null ? "" : groupName);
        }

        /// <summary>
        /// Returns the live list, so changes made by a caller alter the group itself.
        /// </summary>
        public virtual List<IMetadata> getAdditionalMetadataList()
        {
            return m_additionalMetadataList;
        }

        public List<IAttribute> getGroupAttributes()
        {
            return this.getAttributes();
        }

        public virtual void addMetadataToGroup(IMetadata metadata)
        {
            m_additionalMetadataList.Add(metadata);
        }

        public void addAttributeToGroup(IAttribute attribute)
        {
            this.addAttribute(attribute);
        }

        public bool isTransferableFrom(IMetadataGroup sourceGroup)
        {
            // Exact, case-sensitive match, e.g. "Job" and "job" are not transferable.
            return sourceGroup.getGroupName().Equals(this.getGroupName());
        }

        public void transferFrom(IMetadataGroup sourceGroup)
        {
            if (this.isTransferableFrom(sourceGroup) == true)
            {

                // Appends to what this group already holds; nothing is merged or removed, so
                // transferring the same group twice adds its entries twice.
                foreach (IAttribute attribute in sourceGroup.getAttributes())
                {
                    this.addAttribute(attribute);
                }

                foreach (IMetadata metadata in sourceGroup.getAdditionalMetadataList())
                {
                    this.addMetadataToGroup(metadata);
                }
            }
            // When the names differ, the call returns without changing anything and gives no
            // signal.
            return;
        }
    }
}
