// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Search. Instead of a search
// index service, SearchHandler evaluates the query on every language version in the content
// repository.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EPiServer.Core;
using EPiServer.Search.Queries;

namespace EPiServer.Search
{
    public class IndexResponseItem
    {
        /// <summary>"{content guid}|{language}".</summary>
        public string Id { get; set; }
        public string Title { get; set; }
        public string Culture { get; set; }
    }

    public class SearchResults
    {
        /// <summary>
        /// Unlike the real SearchResults, this stub has no TotalHits property, so a caller learns
        /// only the hits of the page it asked for.
        /// </summary>
        public Collection<IndexResponseItem> IndexResponseItems { get; } = new Collection<IndexResponseItem>();
    }

    public class SearchHandler
    {
        private readonly IContentRepository _repository;

        public SearchHandler(IContentRepository repository)
        {
            _repository = repository;
        }

        /// <summary>The hits on page (from 1) of pageSize, ordered by content ID.</summary>
        public virtual SearchResults GetSearchResults(IQueryExpression queryExpression, int page, int pageSize)
        {
            var hits = new List<IndexResponseItem>();
            foreach (var link in new[] { ContentReference.RootPage }.Concat(_repository.GetDescendents(ContentReference.RootPage)))
            {
                var path = new[] { link.ID }.Concat(_repository.GetAncestors(link).Select(a => a.ContentLink.ID)).ToList();
                foreach (var content in _repository.GetLanguageBranches<IContent>(link))
                {
                    var culture = (content as ILocalizable)?.Language?.Name ?? "";
                    if (queryExpression.IsMatch(new QueryTarget(content, culture, path)))
                        hits.Add(new IndexResponseItem { Id = content.ContentGuid + "|" + culture, Title = content.Name, Culture = culture });
                }
            }
            var results = new SearchResults();
            foreach (var hit in hits.Skip((page - 1) * pageSize).Take(pageSize))
                results.IndexResponseItems.Add(hit);
            return results;
        }
    }

    public enum Field
    {
        Default,
        Id,
        Title,
        Culture
    }
}

namespace EPiServer.Search.Queries
{
    /// <summary>What a query is matched against: one language version and the IDs of its path to the root.</summary>
    public class QueryTarget
    {
        public QueryTarget(IContent content, string culture, IList<int> path)
        {
            Content = content;
            Culture = culture;
            Path = path;
        }

        public IContent Content { get; }
        public string Culture { get; }
        public IList<int> Path { get; }
    }

    public interface IQueryExpression
    {
        /// <summary>
        /// The real IQueryExpression hands the index service a Lucene query string through
        /// GetQueryExpression; this stub instead tests each expression directly against one
        /// QueryTarget.
        /// </summary>
        bool IsMatch(QueryTarget target);
    }
}

namespace EPiServer.Search.Queries.Lucene
{
    public enum LuceneOperator
    {
        AND,
        OR,
        NOT
    }

    public class GroupQuery : IQueryExpression
    {
        public GroupQuery(LuceneOperator innerOperator)
        {
            InnerOperator = innerOperator;
        }

        public LuceneOperator InnerOperator { get; }
        public Collection<IQueryExpression> QueryExpressions { get; } = new Collection<IQueryExpression>();

        public bool IsMatch(QueryTarget target)
        {
            switch (InnerOperator)
            {
                case LuceneOperator.AND: return QueryExpressions.All(q => q.IsMatch(target));
                case LuceneOperator.OR: return QueryExpressions.Any(q => q.IsMatch(target));
                default: return !QueryExpressions.Any(q => q.IsMatch(target));
            }
        }
    }

    /// <summary>
    /// A phrase searched in the name and text properties (a trailing * is ignored; case does not
    /// count), or, for Field.Culture, the language.
    /// </summary>
    public class FieldQuery : IQueryExpression
    {
        public FieldQuery(string queryExpression) : this(queryExpression, Field.Default) { }

        public FieldQuery(string queryExpression, Field field)
        {
            Expression = queryExpression;
            Field = field;
        }

        public string Expression { get; }
        public Field Field { get; }

        public bool IsMatch(QueryTarget target)
        {
            var term = (Expression ?? "").TrimEnd('*');
            switch (Field)
            {
                case Field.Culture: return string.Equals(target.Culture, term, StringComparison.OrdinalIgnoreCase);
                case Field.Id: return target.Content.ContentLink.ID.ToString() == term;
                case Field.Title: return Contains(target.Content.Name, term);
                default:
                    return Contains(target.Content.Name, term)
                        || target.Content.Property.Any(p => (p.Value is string || p.Value is XhtmlString) && Contains(p.Value.ToString(), term));
            }
        }

        private static bool Contains(string text, string term)
        {
            return text != null && text.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    public class ContentQuery<T> : IQueryExpression
    {
        public bool IsMatch(QueryTarget target)
        {
            return target.Content is T;
        }
    }

    /// <summary>Matches content at or below the added nodes.</summary>
    public class VirtualPathQuery : IQueryExpression
    {
        private readonly List<int> _nodes = new List<int>();

        public void AddContentNodes(ContentReference contentLink)
        {
            _nodes.Add(contentLink.ID);
        }

        /// <summary>
        /// The loader is ignored in this stub, so only the given node is stored and ancestors come
        /// from the path SearchHandler builds for each target, whereas the real method uses the
        /// loader to add the node's ancestors to the virtual path.
        /// </summary>
        public void AddContentNodes(ContentReference contentLink, IContentLoader contentLoader)
        {
            _nodes.Add(contentLink.ID);
        }

        public bool IsMatch(QueryTarget target)
        {
            return target.Path.Any(_nodes.Contains);
        }
    }
}
