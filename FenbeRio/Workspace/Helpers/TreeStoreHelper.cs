/*
 * Collects content for translation by walking EPiServer content trees and the references held in
 * their properties. GetChildrenPageData and GetChildrenContent walk downwards from a list of
 * roots, adding each non-null item and then its descendants to a list the caller supplies, which
 * is also returned. GetReferencedContent and GetRelatedPages recurse through property references
 * and content areas, using a list owned by the caller across the recursion to skip IDs already
 * seen. GetReferencedPageContent looks only one level deep for pages. The language helpers read
 * the enabled language branches from the service locator, and Utf8StringWriter makes a
 * StringWriter report UTF-8.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using System.IO;
using System.Text;
using EPiServer.Editor;
using EPiServer.Web.WebControls;
using EPiServer.Framework.Web;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.DataAbstraction;
using EPiServer.Shell.Services.Rest;

namespace FenbeRio.Workspace.Helpers
{
    /// <summary>
    /// Holds no state of its own; every traversal keeps its progress in lists passed in by the
    /// caller.
    /// </summary>
    public static class TreeStoreHelper
    {

        /// <summary>
        /// Walks depth-first, adding a parent before its subtree: for roots A (children B, C) and B
        /// (child D), result becomes A, B, D, C. Null items are skipped along with their subtrees,
        /// and the same result list is returned.
        /// </summary>
        public static IEnumerable<ContentData> GetChildrenPageData(List<ContentData> children, List<ContentData> result, IContentRepository contentRepository, LanguageSelector languageSelector)
        {
            foreach (var item in children)
            {
                if (item != null)
                {
                    result.Add(item);
                    // Fetch children
                    var childrenList = contentRepository.GetChildren<IContent>(((IContent)item).ContentLink, languageSelector).Select(c => c.GetContentDataLastVersion<ContentData>(languageSelector.LanguageBranch)).ToList();
                    // An empty child list ends the recursion for this branch.
                    if (childrenList.Any())
                    {
                        GetChildrenPageData(childrenList, result, contentRepository, languageSelector);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same depth-first walk as GetChildrenPageData, but keeps items typed as IContent, so no
        /// cast is needed.
        /// </summary>
        public static IEnumerable<IContent> GetChildrenContent(List<IContent> children, List<IContent> result, IContentRepository contentRepository, LanguageSelector languageSelector)
        {
            foreach (var item in children)
            {
                if (item != null)
                {
                    result.Add(item);
                    // Fetch children
                    var childrenList = contentRepository.GetChildren<IContent>(item.ContentLink, languageSelector).Select(c => c.GetContentDataLastVersion<IContent>(languageSelector.LanguageBranch)).ToList();
                    if (childrenList.Any())
                    {
                        GetChildrenContent(childrenList, result, contentRepository, languageSelector);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ConnectorHelper.GetPropertiesList fills propertyReferences from the parent's properties,
        /// and the method then recurses into each reference not yet seen. Seen means the ID
        /// matches, so version and provider are ignored. Trace: P references B, and B references P;
        /// B is added and walked, P is added and walked, and P's reference to B is already seen, so
        /// the loop ends with [B, P].
        /// </summary>
        public static IList<ContentReference> GetReferencedContent(IContent parent, IContentRepository contentRepository, LanguageSelector languageSelector, List<ContentReference> alreadyReferencedBlocks)
        {
            var propertyReferences = new List<ContentReference>();
            var references = new List<ContentReference>();

            ConnectorHelper.GetPropertiesList(parent as ContentData, parent.ContentLink.ID, languageSelector, propertyReferences);
            foreach (var contentReference in propertyReferences)
            {
                if (!alreadyReferencedBlocks.Any(cr => cr.ID == contentReference.ID))
                {
                    alreadyReferencedBlocks.Add(contentReference);
                    references.Add(contentReference);
                    // The referenced item is loaded in full so that its own properties can be
                    // searched for further references.
                    var records = GetReferencedContent(contentRepository.Get<IContent>(contentReference), contentRepository, languageSelector, alreadyReferencedBlocks);
                    references.AddRange(records);
                    alreadyReferencedBlocks.AddRange(records);
                }
            }
            return references;
        }

        /// <summary>
        /// Looks only at the parent's own content areas and returns the links of the items in them
        /// that load as PageData; blocks are dropped and not walked. A page that appears in two
        /// areas is returned twice.
        /// </summary>
        public static IList<ContentReference> GetReferencedPageContent(IContent parent, IContentRepository contentRepository, LanguageSelector languageSelector)
        {
            var log = LogHelper.GetLogger();
            var references = new List<ContentReference>();
            foreach (var prop in parent.Property.Where(x => x.IsPropertyData))
            {
                try
                {
                    // Any property that passes this test but whose value is not a ContentArea
                    // becomes null at the as-cast and is skipped, so only content areas
                    // contribute.
                    if (prop.IsLanguageSpecific || prop.Name == "ContentReference" || prop.PropertyValueType.Name == "ContentArea" || prop.Name == "ContentArea")
                    {
                        if (parent.Property[prop.Name] != null)
                        {
                            var value = prop.Value as ContentArea;
                            if (value?.Items == null)
                            {
                                continue;
                            }

                            // Items with ID 0 (an empty reference) are dropped, and each link is
                            // rebuilt from its ID alone, so it loads without a version.
                            var currentcontentAreaItems = value.Items.Where(x => x.ContentLink.ID != 0).Select(x => new ContentReference(x.ContentLink.ID));
                            // The query result is never an array, so ToArray runs and the query is
                            // materialised once.
                            var contentReferences = currentcontentAreaItems as ContentReference[] ?? currentcontentAreaItems.ToArray();
                            if (contentReferences.ToList().Any())
                            {
                                var pageReferences = contentRepository.GetItems(contentReferences, languageSelector).Where(p => p is PageData).Where(x => x.ContentLink != null).Select(content => content.ContentLink).ToList();
                                references.AddRange(pageReferences);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure on one property is logged, and the loop goes on to the next
                    // property.
                    log.LogError("Can not get property information for  (" + prop.Name + "):", ex);
                }
            }
            return references;
        }

        /// <summary>
        /// Adds to relatedPagesIds, as strings, the IDs of pages reachable through content areas.
        /// Blocks and pages are walked, but only pages are recorded. Trace: page 5 holds block 7
        /// and page 9, and block 7 holds page 9. Walking 7 finds 9, which is added and walked; back
        /// in 5, item 9 is already listed and is skipped. The starting ids are not added by this
        /// method.
        /// </summary>
        public static IEnumerable<string> GetRelatedPages(string[] ids, LanguageSelector languageSelector, IContentRepository contentRepository, List<string> relatedPagesIds)
        {
            return GetRelatedPages(ids, languageSelector, contentRepository, relatedPagesIds, new HashSet<int>());
        }

        private static IEnumerable<string> GetRelatedPages(string[] ids, LanguageSelector languageSelector, IContentRepository contentRepository, List<string> relatedPagesIds, HashSet<int> walkedBlocks)
        {
            List<ContentReference> contentReferences;

            contentReferences = ids.Select(id => new ContentReference(id)).ToList();

            foreach (var content in contentRepository.GetItems(contentReferences, languageSelector))
            {
                foreach (var prop in content.Property.Where(x => x.IsPropertyData))
                {
                    if (prop.IsLanguageSpecific || prop.Name == "ContentReference" || prop.PropertyValueType.Name == "ContentArea" || prop.Name == "ContentArea")
                    {
                        if (content.Property[prop.Name] != null)
                        {

                            var value = prop.Value as ContentArea;
                            if (value?.Items != null)
                            {
                                var currentcontentAreaItems = value.Items.Select(x => new ContentReference(x.ContentLink.ID));

                                foreach (var item in contentRepository.GetItems(currentcontentAreaItems, languageSelector))
                                {
                                    // Recorded pages are skipped, which stops cycles through
                                    // pages; other items are recorded in walkedBlocks, so a block
                                    // is walked only once.
                                    if (relatedPagesIds.Any(p => p == item.ContentLink.ID.ToString()) || (!(item is PageData) && !walkedBlocks.Add(item.ContentLink.ID)))
                                        continue;

                                    if (item is ContentReference || item is ContentArea || item is BlockData || item is PageData)
                                    {
                                        var contentReferenceIds = new[] { item.ContentLink.ID.ToString() };

                                        if (item is PageData)
                                        {
                                            // The page is recorded before its recursion, so a
                                            // cycle back to it hits the skip check.
                                            relatedPagesIds.AddRange(contentReferenceIds);
                                        }
                                        GetRelatedPages(contentReferenceIds, languageSelector, contentRepository, relatedPagesIds, walkedBlocks);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return relatedPagesIds;
        }

        /// <summary>
        /// Returns each enabled branch's LanguageID in the order ListEnabled gives.
        /// </summary>
        public static string[] GetAvailableLanguagesCodeArray()
        {
            var enabledLanguages = GetAvailableLanguages();
            var languageCodeArray = enabledLanguages.Select(lb => lb.LanguageID).ToArray();
            return languageCodeArray;
        }

        public static IList<LanguageBranch> GetAvailableLanguages()
        {
            // Resolves the repository from the service locator on every call; nothing is cached.
            var getAvailableLanguages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled();
            return getAvailableLanguages;
        }
    }

    /// <summary>
    /// String writer that reports UTF8 as its encoding.
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// Gets the <see cref="Encoding" /> in which the output is written.
        /// </summary>
        /// <returns>The Encoding in which the output is written.</returns>
        public override Encoding Encoding
        {
            // Only the reported encoding changes. An XmlWriter or XDocument.Save writing into it
            // therefore declares encoding="utf-8" rather than utf-16, while the text is still held
            // as a .NET string.
            get { return Encoding.UTF8; }
        }
    }
}
