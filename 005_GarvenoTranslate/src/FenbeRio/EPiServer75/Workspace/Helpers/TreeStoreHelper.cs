/*
 * Flattens a page tree into one list by walking the content repository depth-first.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Security;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace FenbeRio.EPiServer75.Workspace.Helpers {
    public static class TreeStoreHelper {
        /// <summary>
        /// Appends each page and then, recursively, its descendants in the given language, so
        /// parents precede children. Example: children A and B, where A has child C, give A, C, B.
        /// The list passed in as result is filled in place and returned, which is why the recursive
        /// call's return value is not used.
        /// </summary>
        public static IEnumerable<PageData> GetChildrenPageData(List<PageData> children, List<PageData> result, IContentRepository contentRepository, LanguageSelector languageSelector) {
            var buildHelper = new Garveno.Translate.BuildHelper();
            foreach (var child in children) {
                result.Add(child);
                var grandChildren = contentRepository.GetChildren<PageData>(child.ContentLink, languageSelector).ToList();
                if (grandChildren.Any()) {
                    GetChildrenPageData(grandChildren, result, contentRepository, languageSelector);
                }
            }
            return result;
        }
    }
}
