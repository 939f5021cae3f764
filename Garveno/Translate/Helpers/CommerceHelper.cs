using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;
using Mediachase.Search;
using Mediachase.Search.Extensions;

namespace Garveno.Translate.Helpers
{
    /// <summary>
    /// Catalog lookups through the host's Commerce services: a catalog entry id becomes a content
    /// reference by the ReferenceConverter, and products are found by the catalog search.
    /// </summary>
    public class CommerceHelper : ICommerceHelper
    {
        private static ReferenceConverter Converter => ServiceLocator.Current.GetInstance<ReferenceConverter>();

        public ContentReference GetContentReference(int id)
        {
            return Converter.GetContentLink(id, 0);
        }

        public ContentReference GetRootLink()
        {
            return Converter.GetRootLink();
        }

        /// <summary>Catalog assets are kept below the catalog root.</summary>
        public ContentReference GetForAssetRootReference()
        {
            return Converter.GetRootLink();
        }

        /// <summary>The first ten products whose name starts with the search text.</summary>
        public IList<ContentData> DoSearch(string searchString, LanguageSelector languageSelector)
        {
            var criteria = new CatalogEntrySearchCriteria
            {
                ClassTypes = new System.Collections.Specialized.StringCollection { "product" },
                Locale = languageSelector.LanguageBranch,
                SearchPhrase = searchString + "*",
                StartingRecord = 0,
                RecordsToRetrieve = 10
            };
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            return new SearchManager(Mediachase.Commerce.Core.AppContext.Current.ApplicationName).Search(criteria).Documents
                .Select(d => repository.Get<ContentData>(GetContentReference(Convert.ToInt32(d["_id"].Value)), languageSelector))
                .Where(c => c != null)
                .ToList();
        }
    }
}
