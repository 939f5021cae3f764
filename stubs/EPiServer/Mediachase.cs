// Stand-in for the EPiServer Commerce host (not the real product): the Mediachase.* catalog and
// search types. Catalog entries are content in the CMS content repository below the catalog root
// that the host gives ReferenceConverter; an entry's catalog ID is its content ID.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;
using Mediachase.Search.Extensions;

namespace Mediachase.Commerce.Core
{
    public class AppContext
    {
        public static AppContext Current { get; set; } = new AppContext { ApplicationName = "ECApplication" };

        public string ApplicationName { get; set; }
    }
}

namespace Mediachase.Commerce.Catalog
{
    public class ReferenceConverter
    {
        private readonly ContentReference _rootLink;

        public ReferenceConverter(ContentReference catalogRootLink)
        {
            _rootLink = catalogRootLink;
        }

        public virtual ContentReference GetRootLink()
        {
            return _rootLink;
        }

        /// <summary>
        /// The object ID and version ID go straight into the reference; the real converter also
        /// takes the catalog content type and gives the link the catalog content provider's name.
        /// </summary>
        public virtual ContentReference GetContentLink(int objectId, int versionId)
        {
            return new ContentReference(objectId, versionId);
        }

        public virtual int GetObjectId(ContentReference contentLink)
        {
            return contentLink.ID;
        }
    }
}

namespace Mediachase.Search
{
    public interface ISearchCriteria
    {
        string Locale { get; }
        int StartingRecord { get; }
        int RecordsToRetrieve { get; }
    }

    public interface ISearchField
    {
        string Name { get; }
        object Value { get; }
    }

    public interface ISearchDocument
    {
        ISearchField this[string name] { get; }
    }

    public interface ISearchDocuments : IEnumerable<ISearchDocument>
    {
        int TotalCount { get; }
    }

    public interface ISearchResults
    {
        ISearchDocuments Documents { get; }
    }

    /// <summary>
    /// Searches the catalog entries in the content repository: an entry matches when it exists in
    /// the criteria's language, one of its class names contains one of the class types, and its
    /// name contains the search phrase (a trailing * is ignored). Each hit has the fields "_id"
    /// (the catalog ID) and "Name".
    /// </summary>
    public class SearchManager
    {
        public SearchManager(string applicationName)
        {
            ApplicationName = applicationName;
        }

        public string ApplicationName { get; }

        /// <summary>
        /// The real SearchManager queries the configured search index; this one reads every
        /// descendant of the catalog root on each call and filters them in memory, and
        /// ApplicationName plays no part.
        /// </summary>
        public virtual ISearchResults Search(ISearchCriteria criteria)
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var converter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
            var entry = criteria as CatalogEntrySearchCriteria;
            var phrase = (entry?.SearchPhrase ?? "").TrimEnd('*');
            var classTypes = entry?.ClassTypes?.Cast<string>().ToList() ?? new List<string>();
            var hits = repository.GetItems(repository.GetDescendents(converter.GetRootLink()), new LanguageSelector(criteria.Locale))
                .Where(c => classTypes.Count == 0 || ClassNames(c.GetType()).Any(n => classTypes.Any(t => n.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0)))
                .Where(c => (c.Name ?? "").IndexOf(phrase, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
            var page = hits.Skip(criteria.StartingRecord).Take(criteria.RecordsToRetrieve)
                .Select(c => new SearchDocument(new SearchField("_id", converter.GetObjectId(c.ContentLink)), new SearchField("Name", c.Name)));
            return new SearchResults(new SearchDocuments(page, hits.Count));
        }

        private static IEnumerable<string> ClassNames(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                yield return type.Name;
        }

        private class SearchField : ISearchField
        {
            public SearchField(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }
            public object Value { get; }
        }

        private class SearchDocument : ISearchDocument
        {
            private readonly ISearchField[] _fields;

            public SearchDocument(params ISearchField[] fields)
            {
                _fields = fields;
            }

            public ISearchField this[string name] => _fields.FirstOrDefault(f => f.Name == name);
        }

        private class SearchDocuments : ISearchDocuments
        {
            private readonly List<ISearchDocument> _documents;

            public SearchDocuments(IEnumerable<ISearchDocument> documents, int totalCount)
            {
                _documents = documents.ToList();
                TotalCount = totalCount;
            }

            public int TotalCount { get; }
            public IEnumerator<ISearchDocument> GetEnumerator() => _documents.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private class SearchResults : ISearchResults
        {
            public SearchResults(ISearchDocuments documents)
            {
                Documents = documents;
            }

            public ISearchDocuments Documents { get; }
        }
    }
}

namespace Mediachase.Search.Extensions
{
    public class CatalogEntrySearchCriteria : Mediachase.Search.ISearchCriteria
    {
        public StringCollection ClassTypes { get; set; } = new StringCollection();
        public string Locale { get; set; }
        public string SearchPhrase { get; set; }
        public int StartingRecord { get; set; }
        public int RecordsToRetrieve { get; set; } = 10;
    }
}
