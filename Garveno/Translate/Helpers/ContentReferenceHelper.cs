/*
 * Resolves a string id to a content reference, sending ids that start with "c" to the commerce
 * helper as a numeric SKU. It also builds an absolute edit-mode link by joining a base URL with
 * the editor's edit path for the given language.
 */
using System;
using EPiServer;
using EPiServer.Core;
using EPiServer.Globalization;
using EPiServer.Web;
using EPiServer.Editor;
using FenbeRio.Workspace.Helpers;

namespace Garveno.Translate.Helpers
{
    public static class ContentReferenceHelper
    {
        public static ContentReference GetContentReference(string id)
        {
            if (id.StartsWith("c"))
            {
                // For "c42", Substring(1) gives "42" and int.Parse gives 42. A non-numeric
                // remainder throws FormatException.
                var sku = int.Parse(id.Substring(1));
                return new CommerceHelper().GetContentReference(sku);
            }
            return new ContentReference(id);
        }

        public static string GetAbsoluteContentLink(this IContentRepository contentRepository, Workspace workspace, Guid contentGuid, string targetLanguage)
        {
            var content = contentRepository.Get<IContent>(contentGuid);

            // An empty language falls back to the preferred culture of the current request.
            if (string.IsNullOrEmpty(targetLanguage))
            {
                targetLanguage = ContentLanguage.PreferredCulture.Name;
            }

            string garvenoLink;
            // A null or blank asset link falls back to the site URL. Trailing slashes are trimmed
            // because the edit path is appended as is, and with no site URL the link stays
            // relative.
            if (workspace.AssetLink != null && !string.IsNullOrEmpty(workspace.AssetLink.Trim())) garvenoLink = workspace.AssetLink.TrimEnd('/');
            else
            {
                var url = SiteDefinition.Current.SiteUrl;
                garvenoLink = url != null ? url.ToString().TrimEnd('/') : string.Empty;
            }

            var alteredItemUrl = PageEditing.GetEditUrlForLanguage(content.ContentLink, targetLanguage);
            return garvenoLink + alteredItemUrl;
        }
    }
}
