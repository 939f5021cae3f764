// Stand-in for the EPiServer CMS host (not the real product): InMemoryContentRepository, the
// host's content repository, keeping all content in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Globalization;
using EPiServer.Security;

namespace EPiServer.Core.Internal
{
    /// <summary>
    /// The host's content store, in memory. Each item has versions per language branch (a
    /// version's ContentLink carries its WorkID); content without ILocalizable has one branch "",
    /// and content without IVersionable one version that every save overwrites. Loading returns
    /// copies, so a change counts only once it is saved. Creates the root page (1), the waste
    /// basket (2) and the global block folder (3).
    /// </summary>
    public class InMemoryContentRepository : IContentRepository, IContentVersionRepository
    {
        private class Item
        {
            public int ID;
            public int ParentID;
            public Guid Guid;
            public string MasterLanguage;
            public readonly List<Version> Versions = new List<Version>();
        }

        private class Version
        {
            public int WorkID;
            public string Language;
            public VersionStatus Status;
            public DateTime Saved;
            public bool IsCommonDraft;
            public IContent Content;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<int, Item> _items = new Dictionary<int, Item>();
        private readonly Dictionary<Type, ContentType> _contentTypes = new Dictionary<Type, ContentType>();
        private readonly ContentEvents _events;
        private int _nextID = 1;
        private int _nextWorkID = 1;

        public InMemoryContentRepository(ContentEvents events)
        {
            _events = events;
            ContentReference.RootPage = Save(new PageData { Name = "Root" }, SaveAction.Publish).ToReferenceWithoutVersion();
            ContentReference.WasteBasket = Save(new PageData { Name = "Recycle Bin", ParentLink = ContentReference.RootPage }, SaveAction.Publish).ToReferenceWithoutVersion();
            ContentReference.GlobalBlockFolder = Save(new ContentFolder { Name = "For All Sites", ParentLink = ContentReference.RootPage }, SaveAction.Publish).ToReferenceWithoutVersion();
        }

        #region Loading

        public T Get<T>(ContentReference contentLink) where T : IContentData
        {
            return Get<T>(contentLink, LanguageSelector.AutoDetect(true));
        }

        /// <summary>Throws ContentNotFoundException for an unknown item; null when the language branch is missing.</summary>
        public T Get<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData
        {
            var content = Load(contentLink, selector, true);
            if (content == null)
                return default(T);
            if (!(content is T))
                throw new TypeMismatchException(contentLink, content.GetType(), typeof(T));
            return (T)content;
        }

        public T Get<T>(Guid contentGuid) where T : IContentData
        {
            Item item;
            lock (_lock)
                item = _items.Values.FirstOrDefault(i => i.Guid == contentGuid);
            if (item == null)
                throw new ContentNotFoundException(contentGuid);
            return Get<T>(new ContentReference(item.ID));
        }

        public bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData
        {
            return TryGet(contentLink, LanguageSelector.AutoDetect(true), out content);
        }

        public bool TryGet<T>(ContentReference contentLink, ILanguageSelector selector, out T content) where T : IContentData
        {
            var loaded = Load(contentLink, selector, false);
            content = loaded is T ? (T)loaded : default(T);
            return loaded is T;
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData
        {
            return GetChildren<T>(contentLink, LanguageSelector.AutoDetect(true));
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData
        {
            var e = new ChildrenEventArgs(contentLink);
            List<int> ids;
            lock (_lock)
                ids = _items.Values.Where(i => i.ParentID == contentLink.ID && i.ID != contentLink.ID).Select(i => i.ID).OrderBy(i => i).ToList();
            e.ChildrenItems = ids.Select(id => Load(new ContentReference(id), selector, false)).Where(c => c != null).ToList();
            _events.RaiseLoadedChildren(e);
            return e.ChildrenItems.OfType<T>().ToList();
        }

        public IEnumerable<ContentReference> GetDescendents(ContentReference contentLink)
        {
            var result = new List<ContentReference>();
            lock (_lock)
            {
                var parents = new Queue<int>(new[] { contentLink.ID });
                while (parents.Count > 0)
                {
                    var parent = parents.Dequeue();
                    foreach (var child in _items.Values.Where(i => i.ParentID == parent && i.ID != parent).OrderBy(i => i.ID))
                    {
                        result.Add(new ContentReference(child.ID));
                        parents.Enqueue(child.ID);
                    }
                }
            }
            return result;
        }

        public IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, ILanguageSelector selector)
        {
            return contentLinks.Select(link => Load(link, selector, false)).Where(c => c != null).ToList();
        }

        public IEnumerable<IContent> GetAncestors(ContentReference contentLink)
        {
            var result = new List<IContent>();
            var current = Load(contentLink, LanguageSelector.AutoDetect(true), false);
            while (current != null && !ContentReference.IsNullOrEmpty(current.ParentLink))
            {
                current = Load(current.ParentLink.ToReferenceWithoutVersion(), LanguageSelector.AutoDetect(true), false);
                if (current != null)
                    result.Add(current);
            }
            return result;
        }

        public IEnumerable<T> GetLanguageBranches<T>(ContentReference contentLink) where T : IContentData
        {
            List<string> languages;
            lock (_lock)
                languages = FindItem(contentLink, true).Versions.Select(v => v.Language).Distinct().ToList();
            return languages.Select(l => Load(contentLink.ToReferenceWithoutVersion(), new LanguageSelector(l), false)).OfType<T>().ToList();
        }

        public IEnumerable<ReferenceInformation> GetReferencesToContent(ContentReference contentLink, bool includeDecendents)
        {
            var targets = new HashSet<int> { contentLink.ID };
            if (includeDecendents)
                targets.UnionWith(GetDescendents(contentLink).Select(r => r.ID));
            var result = new List<ReferenceInformation>();
            List<Version> current;
            lock (_lock)
                current = _items.Values.SelectMany(i => i.Versions.GroupBy(v => v.Language).Select(CurrentVersion)).ToList();
            foreach (var version in current)
            {
                var links = new List<ContentReference>();
                foreach (var property in version.Content.Property)
                {
                    if (property.Value is ContentReference link)
                        links.Add(link);
                    else if (property.Value is ContentArea area)
                        links.AddRange(area.Items.Select(i => i.ContentLink));
                    else if (property.Value is IEnumerable<ContentReference> list)
                        links.AddRange(list);
                }
                // Only OwnerID is filled in for each reference here, whereas EPiServer's
                // ReferenceInformation also carries details such as the owner's name and language
                // and the referenced content's ID.
                foreach (var link in links.Where(l => l != null && targets.Contains(l.ID)))
                    result.Add(new ReferenceInformation
                    {
                        OwnerID = version.Content.ContentLink.ToReferenceWithoutVersion()
                    });
            }
            return result;
        }

        private IContent Load(ContentReference contentLink, ILanguageSelector selector, bool throwIfMissing)
        {
            IContent content;
            lock (_lock)
            {
                var item = FindItem(contentLink, throwIfMissing);
                if (item == null)
                    return null;
                Version version;
                if (contentLink.WorkID != 0)
                {
                    version = item.Versions.FirstOrDefault(v => v.WorkID == contentLink.WorkID);
                    if (version == null && throwIfMissing)
                        throw new ContentNotFoundException(contentLink);
                }
                else
                {
                    var branches = item.Versions.Select(v => v.Language).Distinct().ToList();
                    var language = branches.Contains("") ? "" : SelectorFor(selector).Select(branches, item.MasterLanguage);
                    version = language == null ? null : CurrentVersion(item.Versions.Where(v => v.Language == language));
                }
                if (version == null)
                    return null;
                content = ReadCopy(item, version);
            }
            var e = new ContentEventArgs(content);
            _events.RaiseLoadedContent(e);
            return e.Content;
        }

        private Item FindItem(ContentReference contentLink, bool throwIfMissing)
        {
            if (!ContentReference.IsNullOrEmpty(contentLink) && _items.TryGetValue(contentLink.ID, out var item))
                return item;
            if (throwIfMissing)
                throw new ContentNotFoundException(contentLink);
            return null;
        }

        private static LanguageSelector SelectorFor(ILanguageSelector selector)
        {
            return selector as LanguageSelector ?? (selector == null ? LanguageSelector.AutoDetect(true) : new LanguageSelector(selector.LanguageBranch));
        }

        /// <summary>The published version of a branch, else its latest.</summary>
        private static Version CurrentVersion(IEnumerable<Version> branch)
        {
            var versions = branch.ToList();
            return versions.FirstOrDefault(v => v.Status == VersionStatus.Published) ?? versions.OrderByDescending(v => v.WorkID).FirstOrDefault();
        }

        private static IContent ReadCopy(Item item, Version version)
        {
            var content = (IContent)((ContentData)version.Content).CreateWritableClone();
            if (content is ILocalizable localizable)
            {
                localizable.MasterLanguage = CultureInfo.GetCultureInfo(item.MasterLanguage);
                localizable.ExistingLanguages = item.Versions.Select(v => v.Language).Distinct().Select(CultureInfo.GetCultureInfo).ToList();
            }
            ((ContentData)content).MakeReadOnly();
            return content;
        }

        #endregion

        #region Saving

        public ContentReference Save(IContent content, SaveAction action)
        {
            return Save(content, action, AccessLevel.Edit);
        }

        /// <summary>
        /// Stores a copy of the content and sets its ContentLink (with the WorkID of the version
        /// written). A new item gets the next ID; an item without a version in the content's
        /// language gets that branch. Saving over a published version makes a new version unless
        /// ForceCurrentVersion is given; ForceNewVersion always makes one.
        /// </summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            // The access argument is ignored here, unlike EPiServer, which checks the current
            // user's rights before saving and throws AccessDeniedException when they fall short;
            // this stub also raises none of the saving or publishing content events that
            // EPiServer's Save raises.
            var baseAction = action & SaveAction.ActionMask;
            var isNew = ContentReference.IsNullOrEmpty(content.ContentLink);

            lock (_lock)
            {
                if (content is ILocalizable localizable && localizable.Language == null)
                    localizable.Language = ContentLanguage.PreferredCulture;
                var language = (content as ILocalizable)?.Language.Name ?? "";
                Item item;
                if (isNew)
                {
                    item = new Item
                    {
                        ID = _nextID++,
                        ParentID = content.ParentLink?.ID ?? 0,
                        Guid = content.ContentGuid == Guid.Empty ? Guid.NewGuid() : content.ContentGuid,
                        MasterLanguage = language
                    };
                    _items.Add(item.ID, item);
                    content.ContentGuid = item.Guid;
                }
                else
                {
                    item = FindItem(content.ContentLink, true);
                }

                var branch = item.Versions.Where(v => v.Language == language).ToList();
                Version version = null;
                if (!(content is IVersionable))
                    version = branch.FirstOrDefault();
                else if (branch.Count > 0 && (action & SaveAction.ForceNewVersion) == 0)
                {
                    var current = content.ContentLink.WorkID != 0 ? branch.FirstOrDefault(v => v.WorkID == content.ContentLink.WorkID) : CurrentVersion(branch);
                    var published = current != null && (current.Status == VersionStatus.Published || current.Status == VersionStatus.PreviouslyPublished);
                    if (current != null && (!published || (action & SaveAction.ForceCurrentVersion) != 0))
                        version = current;
                }
                if (version == null)
                {
                    version = new Version { WorkID = _nextWorkID++, Language = language, Status = VersionStatus.CheckedOut };
                    item.Versions.Add(version);
                }

                if (!(content is IVersionable))
                    version.Status = VersionStatus.Published;
                else
                    version.Status = StatusAfter(baseAction, version.Status);
                if (version.Status == VersionStatus.Published)
                {
                    foreach (var other in branch.Where(v => v != version && v.Status == VersionStatus.Published))
                        other.Status = VersionStatus.PreviouslyPublished;
                }
                if ((action & SaveAction.SkipSetCommonDraft) == 0)
                {
                    foreach (var other in branch)
                        other.IsCommonDraft = false;
                    version.IsCommonDraft = true;
                }
                version.Saved = DateTime.Now;

                content.ContentLink = new ContentReference(item.ID, version.WorkID);
                content.ParentLink = new ContentReference(item.ParentID);
                if (content is IVersionable versionable)
                    versionable.Status = version.Status;
                if (content is IChangeTrackable trackable)
                {
                    trackable.Saved = version.Saved;
                    if (isNew)
                        trackable.Created = version.Saved;
                }
                version.Content = (IContent)((ContentData)content).CreateWritableClone();
            }
            return content.ContentLink;
        }

        private static VersionStatus StatusAfter(SaveAction action, VersionStatus status)
        {
            switch (action)
            {
                case SaveAction.Publish: return VersionStatus.Published;
                case SaveAction.Save:
                case SaveAction.CheckOut: return VersionStatus.CheckedOut;
                case SaveAction.CheckIn: return VersionStatus.CheckedIn;
                case SaveAction.Reject: return VersionStatus.Rejected;
                case SaveAction.Schedule: return VersionStatus.DelayedPublish;
                case SaveAction.RequestApproval: return VersionStatus.AwaitingApproval;
                default: return status;
            }
        }

        /// <summary>
        /// Both forceDelete and access are ignored in this stub: the item and all its descendants
        /// are removed outright. EPiServer, unlike this, checks access rights and refuses to delete
        /// content that other content still references unless forceDelete is true.
        /// </summary>
        public void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access)
        {
            lock (_lock)
            {
                FindItem(contentLink, true);
                foreach (var descendent in GetDescendents(contentLink))
                    _items.Remove(descendent.ID);
                _items.Remove(contentLink.ID);
            }
        }

        public void DeleteChildren(ContentReference contentLink, bool forceDelete, AccessLevel access)
        {
            List<int> children;
            lock (_lock)
                children = _items.Values.Where(i => i.ParentID == contentLink.ID && i.ID != contentLink.ID).Select(i => i.ID).ToList();
            foreach (var child in children)
                Delete(new ContentReference(child), forceDelete, access);
        }

        public T GetDefault<T>(ContentReference parentLink) where T : IContentData
        {
            return GetDefault<T>(parentLink, null);
        }

        /// <summary>
        /// A new, unsaved item of content type T (as the host does, an instance of a subclass
        /// made at run time) under parentLink, after SetDefaultValues.
        /// </summary>
        public T GetDefault<T>(ContentReference parentLink, object language) where T : IContentData
        {
            ContentType contentType;
            lock (_lock)
            {
                if (!_contentTypes.TryGetValue(typeof(T), out contentType))
                {
                    contentType = new ContentType { ID = _contentTypes.Count + 1, Name = typeof(T).Name };
                    _contentTypes.Add(typeof(T), contentType);
                }
            }
            var content = (T)Activator.CreateInstance(RuntimeSubclass(typeof(T)));
            if (content is IContent icontent)
            {
                icontent.ParentLink = parentLink;
                icontent.ContentGuid = Guid.NewGuid();
                icontent.ContentTypeID = contentType.ID;
            }
            if (content is ILocalizable localizable)
            {
                localizable.Language = language as CultureInfo
                    ?? (language is string code ? CultureInfo.GetCultureInfo(code) : (language as ILanguageSelector)?.Language)
                    ?? ContentLanguage.PreferredCulture;
            }
            (content as ContentData)?.SetDefaultValues(contentType);
            return content;
        }

        /// <summary>
        /// An unsaved copy of the master language version in the selector's language, with its
        /// culture-specific properties cleared.
        /// </summary>
        public T CreateLanguageBranch<T>(ContentReference contentLink, ILanguageSelector languageSelector) where T : IContentData
        {
            var master = Load(contentLink.ToReferenceWithoutVersion(), LanguageSelector.MasterLanguage(), true);
            var content = (IContent)((ContentData)master).CreateWritableClone();
            content.ContentLink = contentLink.ToReferenceWithoutVersion();
            if (content is ILocalizable localizable)
                localizable.Language = languageSelector.Language;
            if (content is IVersionable versionable)
                versionable.Status = VersionStatus.NotCreated;
            foreach (var property in content.Property.Where(p => p.IsLanguageSpecific))
                property.Value = property.PropertyValueType.IsValueType ? Activator.CreateInstance(property.PropertyValueType) : null;
            return (T)content;
        }

        private static readonly Dictionary<Type, Type> _subclasses = new Dictionary<Type, Type>();
        private static ModuleBuilder _module;

        private static Type RuntimeSubclass(Type type)
        {
            if (type.IsSealed || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return type;
            lock (_subclasses)
            {
                if (!_subclasses.TryGetValue(type, out var subclass))
                {
                    _module = _module ?? AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("EPiServer.Proxies"), AssemblyBuilderAccess.Run)
                        .DefineDynamicModule("EPiServer.Proxies");
                    var builder = _module.DefineType("Proxies." + type.Name + "Proxy" + _subclasses.Count, TypeAttributes.Public, type);
                    builder.DefineDefaultConstructor(MethodAttributes.Public);
                    subclass = builder.CreateType();
                    _subclasses.Add(type, subclass);
                }
                return subclass;
            }
        }

        #endregion

        #region Versions

        public IEnumerable<ContentVersion> List(ContentReference contentLink)
        {
            lock (_lock)
            {
                var item = FindItem(contentLink, true);
                return item.Versions.OrderBy(v => v.WorkID).Select(v => ToContentVersion(item, v)).ToList();
            }
        }

        public IEnumerable<ContentVersion> List(ContentReference contentLink, string languageBranch)
        {
            return List(contentLink).Where(v => v.LanguageBranch == languageBranch).ToList();
        }

        public ContentVersion LoadCommonDraft(ContentReference contentLink, string languageBranch)
        {
            return List(contentLink, languageBranch ?? MasterLanguageOf(contentLink)).FirstOrDefault(v => v.IsCommonDraft);
        }

        public void SetCommonDraft(ContentReference contentLink)
        {
            lock (_lock)
            {
                var item = FindItem(contentLink, true);
                var version = item.Versions.First(v => v.WorkID == contentLink.WorkID);
                foreach (var other in item.Versions.Where(v => v.Language == version.Language))
                    other.IsCommonDraft = other == version;
            }
        }

        private string MasterLanguageOf(ContentReference contentLink)
        {
            lock (_lock)
                return FindItem(contentLink, true).MasterLanguage;
        }

        private static ContentVersion ToContentVersion(Item item, Version version)
        {
            return new ContentVersion(new ContentReference(item.ID, version.WorkID), version.Content.Name, version.Status, version.Saved,
                version.Language, version.IsCommonDraft);
        }

        #endregion
    }
}
