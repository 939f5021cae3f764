// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Data.
using System;
using EPiServer.Core;

namespace EPiServer.Data
{
    /// <summary>The identity of a stored object.</summary>
    public class Identity
    {
        public Identity(long storeId, Guid externalId)
        {
            StoreId = storeId;
            ExternalId = externalId;
        }

        public long StoreId { get; }
        public Guid ExternalId { get; }

        public override string ToString()
        {
            return StoreId + ":" + ExternalId;
        }
    }

    public static class IdentityExtensions
    {
        /// <summary>For content: its ID and GUID; for anything else an empty identity.</summary>
        public static Identity GetIdentity(this object value)
        {
            var content = value as IContent;
            return content == null ? new Identity(0, Guid.Empty) : new Identity(content.ContentLink?.ID ?? 0, content.ContentGuid);
        }
    }
}
