/*
 * Turns a string id into a ContentReference: "c42" goes to CommerceHelper as catalog id 42, other
 * ids use the ContentReference string constructor.
 */
using EPiServer.Core;
using FenbeRio.EPiServer75.Workspace.Helpers;

namespace Garveno.Translate.Helpers
{
    public static class ContentReferenceHelper
    {
        public static ContentReference GetContentReference(string id)
        {
            if (id.StartsWith("c"))
            {
                var catalogContentId = int.Parse(id.Substring(1));   
                var helper = new CommerceHelper();
                return helper.GetContentReference(catalogContentId);
            }
            return new ContentReference(id);
        }
    }
}
