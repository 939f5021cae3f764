/*
 * Turns an item ID string from the tree and editor stores into a ContentReference, sending IDs
 * prefixed with 'c' to the commerce catalog.
 */
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;

namespace Garveno.Translate.Extensions
{
    public static class ContentReferenceHelper
    {
        public static ContentReference GetContentReference(string id)
        {
            // This is a commerce content
            if (id.StartsWith("c"))
            {
                // Throws FormatException when the text after 'c' is not an integer.
                int catalogEntryId = int.Parse(id.Substring(1));
                var referenceConverter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
                return referenceConverter.GetContentLink(catalogEntryId, 0);
            }

            // This is an EPiServer content
            return new ContentReference(id);
        }
    }
}
