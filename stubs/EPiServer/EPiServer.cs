// Stand-in for the EPiServer CMS host (not the real product): the content repository interfaces
// and the content events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer
{
    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContentData;
        T Get<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData;
        T Get<T>(Guid contentGuid) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, ILanguageSelector selector, out T content) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData;
        IEnumerable<ContentReference> GetDescendents(ContentReference contentLink);
        IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, ILanguageSelector selector);
        IEnumerable<IContent> GetAncestors(ContentReference contentLink);
    }

    public interface IContentRepository : IContentLoader
    {
        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
        ContentReference Save(IContent content, SaveAction action);
        void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access);
        void DeleteChildren(ContentReference contentLink, bool forceDelete, AccessLevel access);
        T GetDefault<T>(ContentReference parentLink) where T : IContentData;
        /// <summary>language: a CultureInfo, a language code, a selector, or null for the preferred culture.</summary>
        T GetDefault<T>(ContentReference parentLink, object language) where T : IContentData;
        T CreateLanguageBranch<T>(ContentReference contentLink, ILanguageSelector languageSelector) where T : IContentData;
        IEnumerable<T> GetLanguageBranches<T>(ContentReference contentLink) where T : IContentData;
        IEnumerable<ReferenceInformation> GetReferencesToContent(ContentReference contentLink, bool includeDecendents);
    }

    public interface IContentVersionRepository
    {
        IEnumerable<ContentVersion> List(ContentReference contentLink);
        ContentVersion LoadCommonDraft(ContentReference contentLink, string languageBranch);
        void SetCommonDraft(ContentReference contentLink);
    }

    public class ContentEventArgs : EventArgs
    {
        public ContentEventArgs(ContentReference contentLink)
        {
            ContentLink = contentLink;
        }

        public ContentEventArgs(IContent content)
        {
            Content = content;
            ContentLink = content?.ContentLink;
        }

        public ContentReference ContentLink { get; set; }
        public IContent Content { get; set; }
        public bool CancelAction { get; set; }
    }

    public class ChildrenEventArgs : ContentEventArgs
    {
        public ChildrenEventArgs(ContentReference contentLink) : base(contentLink)
        {
        }

        public IList<IContent> ChildrenItems { get; set; }
    }

    public interface IContentEvents
    {
        event EventHandler<ContentEventArgs> LoadedContent;
        event EventHandler<ChildrenEventArgs> LoadedChildren;
    }

    /// <summary>The content events; InMemoryContentRepository raises them.</summary>
    public class ContentEvents : IContentEvents
    {
        /// <summary>
        /// Only these two loading events exist here, whereas the real IContentEvents also raises
        /// events around saving, publishing, moving and deleting content.
        /// </summary>
        public event EventHandler<ContentEventArgs> LoadedContent;
        public event EventHandler<ChildrenEventArgs> LoadedChildren;

        public virtual void RaiseLoadedContent(ContentEventArgs e) { LoadedContent?.Invoke(this, e); }
        public virtual void RaiseLoadedChildren(ChildrenEventArgs e) { LoadedChildren?.Invoke(this, e); }
    }

    public class ReferenceInformation
    {
        public ContentReference OwnerID { get; set; }
    }
}
