/*
 * Helpers for walking the content tree and reading enabled languages. GetChildrenPageData flattens
 * a subtree depth-first into the caller's list, adding each item before its descendants and
 * loading children in the given language through the repository. The language helpers resolve the
 * language branch repository from the service locator on every call and return either the enabled
 * branches or just their IDs.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Garveno.Translate;
using System.Collections.Generic;
using System.Linq;

namespace FenbeRio.EPiServer75.Workspace.Helpers
{
    public static class TreeStoreHelper
    {
        public static IEnumerable<ContentData> GetChildrenPageData(List<ContentData> children, List<ContentData> result, IContentRepository contentRepository, LanguageSelector languageSelector)
        {
            BuildHelper buildHelper = new BuildHelper();
            foreach (ContentData child in children)
            {
                result.Add(child);
                // This makes one repository call per item, so for children A (which has child A1)
                // and B, the list gains A, A1, B in that order.
                var cl = contentRepository.GetChildren<ContentData>(((IContent)child).ContentLink, languageSelector).ToList();
                if (cl.Any())
                {
                    GetChildrenPageData(cl, result, contentRepository, languageSelector);
                }
            }
            return result;
        }

        /// <summary>
        /// Get all language id in episerver
        /// </summary>
        public static string[] GetAvailableLanguagesCodeArray()
        {
            return GetAvailableLanguages().Select(lb => lb.LanguageID).ToArray();            

        }

        public static IList<LanguageBranch> GetAvailableLanguages()
        {
            return ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled();
        }
    }
}
