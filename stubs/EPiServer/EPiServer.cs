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
        T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        T Get<T>(Guid contentGuid) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, ILanguageSelector selector, out T content) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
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
        void Move(ContentReference contentLink, ContentReference destination, AccessLevel requiredSourceAccess, AccessLevel requiredDestinationAccess);
        void MoveToWastebasket(ContentReference contentLink);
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
        IEnumerable<ContentVersion> List(ContentReference contentLink, string languageBranch);
        ContentVersion Load(ContentReference contentLink);
        ContentVersion LoadCommonDraft(ContentReference contentLink, string languageBranch);
        ContentVersion LoadPublished(ContentReference contentLink, string languageBranch);
        void SetCommonDraft(ContentReference contentLink);
        void Delete(ContentReference contentLink);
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
        public ContentReference TargetLink { get; set; }
        public bool CancelAction { get; set; }
        public string CancelReason { get; set; }
    }

    public class SaveContentEventArgs : ContentEventArgs
    {
        public SaveContentEventArgs(IContent content, SaveAction action) : base(content)
        {
            Action = action;
        }

        public SaveAction Action { get; }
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
        event EventHandler<ChildrenEventArgs> LoadingChildren;
        event EventHandler<ChildrenEventArgs> LoadedChildren;
        event EventHandler<ContentEventArgs> CreatedContent;
        event EventHandler<ContentEventArgs> SavingContent;
        event EventHandler<ContentEventArgs> SavedContent;
        event EventHandler<ContentEventArgs> PublishingContent;
        event EventHandler<ContentEventArgs> PublishedContent;
        event EventHandler<ContentEventArgs> DeletedContent;
        event EventHandler<ContentEventArgs> MovedContent;
    }

    /// <summary>The content events; InMemoryContentRepository raises them.</summary>
    public class ContentEvents : IContentEvents
    {
        public event EventHandler<ContentEventArgs> LoadedContent;
        public event EventHandler<ChildrenEventArgs> LoadingChildren;
        public event EventHandler<ChildrenEventArgs> LoadedChildren;
        public event EventHandler<ContentEventArgs> CreatedContent;
        public event EventHandler<ContentEventArgs> SavingContent;
        public event EventHandler<ContentEventArgs> SavedContent;
        public event EventHandler<ContentEventArgs> PublishingContent;
        public event EventHandler<ContentEventArgs> PublishedContent;
        public event EventHandler<ContentEventArgs> DeletedContent;
        public event EventHandler<ContentEventArgs> MovedContent;

        public virtual void RaiseLoadedContent(ContentEventArgs e) { LoadedContent?.Invoke(this, e); }
        public virtual void RaiseLoadingChildren(ChildrenEventArgs e) { LoadingChildren?.Invoke(this, e); }
        public virtual void RaiseLoadedChildren(ChildrenEventArgs e) { LoadedChildren?.Invoke(this, e); }
        public virtual void RaiseCreatedContent(ContentEventArgs e) { CreatedContent?.Invoke(this, e); }
        public virtual void RaiseSavingContent(ContentEventArgs e) { SavingContent?.Invoke(this, e); }
        public virtual void RaiseSavedContent(ContentEventArgs e) { SavedContent?.Invoke(this, e); }
        public virtual void RaisePublishingContent(ContentEventArgs e) { PublishingContent?.Invoke(this, e); }
        public virtual void RaisePublishedContent(ContentEventArgs e) { PublishedContent?.Invoke(this, e); }
        public virtual void RaiseDeletedContent(ContentEventArgs e) { DeletedContent?.Invoke(this, e); }
        public virtual void RaiseMovedContent(ContentEventArgs e) { MovedContent?.Invoke(this, e); }
    }

    public class ReferenceInformation
    {
        public ContentReference OwnerID { get; set; }
        public string OwnerName { get; set; }
        public string OwnerLanguage { get; set; }
        public ContentReference ReferencedID { get; set; }
    }
}
