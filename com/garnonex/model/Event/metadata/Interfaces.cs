/*
 * Contracts for events and their metadata, with Java-style getter names. IEvent is a marker with
 * no members. A metadata item carries a name, a value and attributes; a group adds a group name,
 * nested metadata and its own attributes, plus a check and a copy for taking values from another
 * group.
 */
using System.Collections.Generic;

namespace com.garnonex.model.Event
{
    /// <summary>An event exchanged with the platform (implemented by AbsEvent).</summary>
    public interface IEvent
    {
    }
}

namespace com.garnonex.model.Event.metadata
{
    public interface IAttribute
    {
        string getName();
        string getValue();
    }

    public interface IMetadata
    {
        string getMetadataName();
        string getMetadataValue();
        List<IAttribute> getAttributes();
    }

    public interface IMetadataGroup : IMetadata
    {
        string getGroupName();
        List<IMetadata> getAdditionalMetadataList();
        List<IAttribute> getGroupAttributes();
        bool isTransferableFrom(IMetadataGroup sourceGroup);
        void transferFrom(IMetadataGroup sourceGroup);
    }

    public interface IJobMetadata
    {
        string toXml();
    }
}
