using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using FenbeRio.Workspace.Helpers;

namespace Garveno.Translate.Extensions
{
    public static class ContentExtensions
    {
        /// <summary>
        /// The content's latest saved version in the language (a draft when one was saved last),
        /// or the content itself when it has no version in that language.
        /// </summary>
        public static ContentData GetContentDataLastVersion(this IContent content, string language)
        {
            return content.GetContentDataLastVersion<ContentData>(language);
        }

        public static T GetContentDataLastVersion<T>(this IContent content, string language) where T : class
        {
            var latest = ServiceLocator.Current.GetInstance<IContentVersionRepository>()
                .List(content.ContentLink.ToReferenceWithoutVersion())
                .Where(v => language == null || v.LanguageBranch == language)
                .OrderByDescending(v => v.Saved)
                .FirstOrDefault();
            if (latest == null)
                return content as T;
            return ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(latest.ContentLink, new LanguageSelector(latest.LanguageBranch)) as T ?? content as T;
        }

        /// <summary>The blocks that the content's properties refer to, nested ones included.</summary>
        public static IList<ContentReference> GetReferencedContent(this IContent content, IContentRepository contentRepository, LanguageSelector languageSelector, List<ContentReference> alreadyReferencedBlocks)
        {
            return TreeStoreHelper.GetReferencedContent(content, contentRepository, languageSelector, alreadyReferencedBlocks);
        }

        /// <summary>The tree node of a page that is shown because it relates to chosen content; nothing is marked selected.</summary>
        public static TreeNode RelatedTreeNode(this ContentData data, IContentRepository contentRepository, LanguageSelector languageSelector, string[] availableLanguages, bool isCommerce)
        {
            return data.TreeNode(contentRepository, Enumerable.Empty<IContent>(), languageSelector, availableLanguages, isCommerce);
        }

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
