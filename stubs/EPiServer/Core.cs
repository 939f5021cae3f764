// Stand-in for the EPiServer CMS host (not the real product): the content model of EPiServer.Core
// (references, content base classes, content areas, language selectors) as the add-on calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Blobs;
using EPiServer.Globalization;

namespace EPiServer.Core
{
    /// <summary>
    /// Points at a content item (ID) and optionally one of its versions (WorkID); its text form is
    /// "ID[_WorkID[_Provider]]".
    /// </summary>
    public class ContentReference : IComparable, IEquatable<ContentReference>
    {
        public static readonly ContentReference EmptyReference = new ContentReference();
        // The host's fixed items; the in-memory repository creates them on construction.
        public static ContentReference RootPage { get; set; } = new ContentReference(1);
        public static ContentReference WasteBasket { get; set; } = new ContentReference(2);
        public static ContentReference GlobalBlockFolder { get; set; } = new ContentReference(3);
        /// <summary>The current site's start page, as the CMS reads it from the site definition.</summary>
        public static ContentReference StartPage
        {
            get { return Web.SiteDefinition.Current?.StartPage ?? EmptyReference; }
        }

        public ContentReference() { }
        public ContentReference(int contentID) : this(contentID, 0, null) { }
        public ContentReference(int contentID, int versionID) : this(contentID, versionID, null) { }

        public ContentReference(int contentID, int versionID, string providerName)
        {
            ID = contentID;
            WorkID = versionID;
            ProviderName = providerName;
        }

        public ContentReference(string complexReference)
        {
            var parts = complexReference.Split('_');
            ID = int.Parse(parts[0], CultureInfo.InvariantCulture);
            if (parts.Length > 1 && parts[1].Length > 0)
                WorkID = int.Parse(parts[1], CultureInfo.InvariantCulture);
            if (parts.Length > 2)
                ProviderName = parts[2];
        }

        public int ID { get; set; }
        public int WorkID { get; set; }
        public string ProviderName { get; set; }

        public static bool IsNullOrEmpty(ContentReference contentLink)
        {
            return contentLink == null || (contentLink.ID == 0 && string.IsNullOrEmpty(contentLink.ProviderName));
        }

        public static ContentReference Parse(string complexReference)
        {
            return new ContentReference(complexReference);
        }

        public bool CompareToIgnoreWorkID(ContentReference contentReference)
        {
            return contentReference != null && contentReference.ID == ID && contentReference.ProviderName == ProviderName;
        }

        public ContentReference ToReferenceWithoutVersion()
        {
            return new ContentReference(ID, 0, ProviderName);
        }

        public ContentReference CreateWritableClone()
        {
            return new ContentReference(ID, WorkID, ProviderName);
        }

        public override string ToString()
        {
            var text = ID.ToString(CultureInfo.InvariantCulture);
            if (WorkID != 0 || !string.IsNullOrEmpty(ProviderName))
                text += "_" + (WorkID != 0 ? WorkID.ToString(CultureInfo.InvariantCulture) : "");
            if (!string.IsNullOrEmpty(ProviderName))
                text += "_" + ProviderName;
            return text;
        }

        public bool Equals(ContentReference other)
        {
            return !ReferenceEquals(other, null) && other.ID == ID && other.WorkID == WorkID
                && string.Equals(other.ProviderName ?? "", ProviderName ?? "");
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContentReference);
        }

        public override int GetHashCode()
        {
            return ID ^ (WorkID << 16) ^ (ProviderName ?? "").GetHashCode();
        }

        public int CompareTo(object obj)
        {
            var other = obj as ContentReference;
            if (other == null)
                return 1;
            return ID != other.ID ? ID.CompareTo(other.ID) : WorkID.CompareTo(other.WorkID);
        }

        public static bool operator ==(ContentReference x, ContentReference y)
        {
            return ReferenceEquals(x, null) ? ReferenceEquals(y, null) : x.Equals(y);
        }

        public static bool operator !=(ContentReference x, ContentReference y)
        {
            return !(x == y);
        }
    }

    public interface IContentData
    {
        PropertyDataCollection Property { get; }
    }

    public interface IContent : IContentData
    {
        string Name { get; set; }
        ContentReference ContentLink { get; set; }
        ContentReference ParentLink { get; set; }
        Guid ContentGuid { get; set; }
        int ContentTypeID { get; set; }
        bool IsDeleted { get; set; }
    }

    public interface ILocalizable
    {
        CultureInfo Language { get; set; }
        IEnumerable<CultureInfo> ExistingLanguages { get; set; }
        CultureInfo MasterLanguage { get; set; }
    }

    public enum VersionStatus
    {
        NotCreated = 0,
        Rejected = 1,
        CheckedOut = 2,
        CheckedIn = 3,
        Published = 4,
        PreviouslyPublished = 5,
        DelayedPublish = 6,
        AwaitingApproval = 7
    }

    public interface IVersionable
    {
        VersionStatus Status { get; set; }
        DateTime? StartPublish { get; set; }
        DateTime? StopPublish { get; set; }
    }

    public interface IChangeTrackable
    {
        DateTime Created { get; set; }
        DateTime Saved { get; set; }
        string CreatedBy { get; set; }
    }

    public interface IReadOnly
    {
        bool IsReadOnly { get; }
        void MakeReadOnly();
        object CreateWritableClone();
    }

    /// <summary>
    /// Base of all content. The properties of a content type are its public virtual read/write
    /// CLR properties; the Property collection and the indexer read and write them by name.
    /// </summary>
    public abstract class ContentData : IContentData, IReadOnly
    {
        [NonSerialized]
        private PropertyDataCollection _property;

        public virtual PropertyDataCollection Property
        {
            get { return _property ?? (_property = PropertyDataCollection.For(this)); }
        }

        public object this[string index]
        {
            get { return Property[index]?.Value; }
            set
            {
                var property = Property[index];
                if (property == null)
                    throw new EPiServerException("Property '" + index + "' does not exist on " + GetType().Name);
                property.Value = value;
            }
        }

        public object GetPropertyValue(string name)
        {
            return this[name];
        }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Only the flag is set in this stub, so writes through the indexer or the CLR properties
        /// still succeed afterwards; in EPiServer, changing a property of read-only content throws.
        /// </summary>
        public void MakeReadOnly()
        {
            IsReadOnly = true;
        }

        /// <summary>Called by IContentRepository.GetDefault on a new instance.</summary>
        public virtual void SetDefaultValues(ContentType contentType)
        {
        }

        /// <summary>
        /// Copies the item, including copies of its lists, content areas and local blocks, so that
        /// changing the copy leaves the original as it was.
        /// </summary>
        public virtual ContentData CreateWritableClone()
        {
            var clone = (ContentData)MemberwiseClone();
            clone._property = null;
            clone.IsReadOnly = false;
            // Properties added at run time (no CLR property behind them) hold their own values.
            foreach (var property in _property?.Where(p => p.ClrProperty == null).ToList() ?? new List<PropertyData>())
                clone.Property.Add(property.CreateWritableClone());
            foreach (var info in PropertyDataCollection.ContentProperties(GetType()))
            {
                var value = info.GetValue(this);
                if (value is ContentData block)
                    info.SetValue(clone, block.CreateWritableClone());
                else if (value is ContentArea area)
                    info.SetValue(clone, area.CreateWritableClone());
                else if (value is IList && !(value is Array))
                {
                    var copyConstructor = value.GetType().GetConstructors()
                        .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(value)
                            && typeof(IEnumerable).IsAssignableFrom(c.GetParameters()[0].ParameterType));
                    if (copyConstructor != null)
                        info.SetValue(clone, copyConstructor.Invoke(new[] { value }));
                }
            }
            return clone;
        }

        object IReadOnly.CreateWritableClone()
        {
            return CreateWritableClone();
        }
    }

    public class PageData : ContentData, IContent, ILocalizable, IVersionable, IChangeTrackable
    {
        public virtual string Name { get; set; }
        public virtual ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;
        public virtual ContentReference ParentLink { get; set; } = ContentReference.EmptyReference;
        public virtual Guid ContentGuid { get; set; }
        public virtual int ContentTypeID { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual CultureInfo Language { get; set; }
        public virtual IEnumerable<CultureInfo> ExistingLanguages { get; set; } = new CultureInfo[0];
        public virtual CultureInfo MasterLanguage { get; set; }
        public virtual VersionStatus Status { get; set; }
        public virtual DateTime? StartPublish { get; set; }
        public virtual DateTime? StopPublish { get; set; }
        public virtual DateTime Created { get; set; }
        public virtual DateTime Saved { get; set; }
        public virtual string CreatedBy { get; set; }

        public virtual string URLSegment { get; set; }

        public new PageData CreateWritableClone()
        {
            return (PageData)base.CreateWritableClone();
        }
    }

    /// <summary>
    /// A block: a property value of a page (local block) or, saved in the repository, shared
    /// content of its own.
    /// </summary>
    public class BlockData : ContentData, IContent, ILocalizable, IVersionable, IChangeTrackable
    {
        public virtual string Name { get; set; }
        public virtual ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;
        public virtual ContentReference ParentLink { get; set; } = ContentReference.EmptyReference;
        public virtual Guid ContentGuid { get; set; }
        public virtual int ContentTypeID { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual CultureInfo Language { get; set; }
        public virtual IEnumerable<CultureInfo> ExistingLanguages { get; set; } = new CultureInfo[0];
        public virtual CultureInfo MasterLanguage { get; set; }
        public virtual VersionStatus Status { get; set; }
        public virtual DateTime? StartPublish { get; set; }
        public virtual DateTime? StopPublish { get; set; }
        public virtual DateTime Created { get; set; }
        public virtual DateTime Saved { get; set; }
        public virtual string CreatedBy { get; set; }
    }

    /// <summary>Content that has no language versions.</summary>
    public class BasicContent : ContentData, IContent, IChangeTrackable
    {
        public virtual string Name { get; set; }
        public virtual ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;
        public virtual ContentReference ParentLink { get; set; } = ContentReference.EmptyReference;
        public virtual Guid ContentGuid { get; set; }
        public virtual int ContentTypeID { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual DateTime Created { get; set; }
        public virtual DateTime Saved { get; set; }
        public virtual string CreatedBy { get; set; }
    }

    public class ContentFolder : BasicContent
    {
    }

    public class MediaData : BasicContent
    {
        public virtual Blob BinaryData { get; set; }
    }

    public class ImageData : MediaData
    {
    }

    public class ContentAreaItem
    {
        public ContentReference ContentLink { get; set; }
        public Guid ContentGuid { get; set; }
    }

    public class ContentArea
    {
        public ContentArea()
        {
            Items = new List<ContentAreaItem>();
        }

        public IList<ContentAreaItem> Items { get; private set; }
        public int Count => Items.Count;

        public virtual ContentArea CreateWritableClone()
        {
            var clone = (ContentArea)MemberwiseClone();
            clone.Items = Items.Select(i => new ContentAreaItem { ContentLink = i.ContentLink, ContentGuid = i.ContentGuid }).ToList();
            return clone;
        }
    }

    public class XhtmlString
    {
        public XhtmlString() { }

        public XhtmlString(string unparsedString)
        {
            RawString = unparsedString;
        }

        public string RawString { get; private set; }

        public override string ToString()
        {
            return RawString;
        }
    }

    public interface ILanguageSelector
    {
        string LanguageBranch { get; }
        CultureInfo Language { get; }
    }

    /// <summary>
    /// Picks the language version to load: a named branch, the item's master language, or the
    /// preferred culture falling back to the master language (auto detect).
    /// </summary>
    public class LanguageSelector : ILanguageSelector
    {
        private enum Mode { Branch, Master, AutoDetect }
        private readonly Mode _mode;

        private readonly string _languageBranch;

        public LanguageSelector(string languageBranch)
        {
            _languageBranch = languageBranch;
        }

        private LanguageSelector(Mode mode)
        {
            _mode = mode;
        }

        /// <summary>The named branch; for auto detect, the language of the current request.</summary>
        public string LanguageBranch
        {
            get { return _mode == Mode.AutoDetect ? ContentLanguage.PreferredCulture?.Name : _languageBranch; }
        }

        public CultureInfo Language
        {
            get { return string.IsNullOrEmpty(LanguageBranch) ? null : CultureInfo.GetCultureInfo(LanguageBranch); }
        }

        public static LanguageSelector MasterLanguage()
        {
            return new LanguageSelector(Mode.Master);
        }

        public static LanguageSelector AutoDetect()
        {
            return new LanguageSelector(Mode.AutoDetect);
        }

        public static LanguageSelector AutoDetect(bool enableMasterLanguageFallback)
        {
            // The argument is ignored in this stub, so Select always falls back to the master
            // branch when the preferred culture is missing; in EPiServer, passing false turns that
            // fallback off.
            return new LanguageSelector(Mode.AutoDetect);
        }

        /// <summary>
        /// The branch to load among the existing ones; null when this selector's branch is missing.
        /// </summary>
        public string Select(ICollection<string> existingBranches, string masterBranch)
        {
            switch (_mode)
            {
                case Mode.Master:
                    return masterBranch;
                case Mode.AutoDetect:
                    var preferred = ContentLanguage.PreferredCulture?.Name;
                    return preferred != null && existingBranches.Contains(preferred) ? preferred : masterBranch;
                default:
                    return existingBranches.Contains(LanguageBranch) ? LanguageBranch : null;
            }
        }

        public override string ToString()
        {
            return _languageBranch ?? _mode.ToString();
        }
    }

    /// <summary>Makes language selectors; the add-on asks for it from the service locator.</summary>
    public class LanguageSelectorFactory
    {
    }

    /// <summary>A saved version of a content item in one language.</summary>
    public class ContentVersion
    {
        public ContentVersion(ContentReference contentLink, string name, VersionStatus status, DateTime saved, string languageBranch, bool isCommonDraft)
        {
            ContentLink = contentLink;
            Name = name;
            Status = status;
            Saved = saved;
            LanguageBranch = languageBranch;
            IsCommonDraft = isCommonDraft;
        }

        public ContentReference ContentLink { get; }
        public string Name { get; }
        public VersionStatus Status { get; }
        public DateTime Saved { get; }
        public string LanguageBranch { get; }
        public bool IsCommonDraft { get; }
    }

    public static class ContentExtensions
    {
        /// <summary>The language branch of localizable content, else null.</summary>
        public static string LanguageBranch(this IContent content)
        {
            return (content as ILocalizable)?.Language?.Name;
        }
    }

    public enum PagePublishedStatus
    {
        Ignore,
        Published,
        PublishedIgnoreDates,
        PublishedIgnoreStopPublish
    }

    public interface IPublishedStateAssessor
    {
        bool IsPublished(IContent content, PagePublishedStatus status);
    }

    /// <summary>
    /// Content is published when its status is Published and, unless the status asked ignores
    /// them, its publish dates include now; content without versions counts as published.
    /// </summary>
    public class PublishedStateAssessor : IPublishedStateAssessor
    {
        public bool IsPublished(IContent content, PagePublishedStatus status)
        {
            var versionable = content as IVersionable;
            if (status == PagePublishedStatus.Ignore || versionable == null)
                return true;
            if (versionable.Status != VersionStatus.Published)
                return false;
            if (status == PagePublishedStatus.PublishedIgnoreDates)
                return true;
            var now = DateTime.Now;
            if (versionable.StartPublish > now)
                return false;
            return status == PagePublishedStatus.PublishedIgnoreStopPublish || !(versionable.StopPublish <= now);
        }
    }

    public class EPiServerException : ApplicationException
    {
        public EPiServerException(string message) : base(message) { }
    }

    public class TypeMismatchException : EPiServerException
    {
        public TypeMismatchException(ContentReference contentLink, Type actualType, Type requestedType)
            : base("Content " + contentLink + " is of type " + actualType.Name + ", not " + requestedType.Name)
        {
        }
    }

    public class AccessDeniedException : EPiServerException
    {
        public AccessDeniedException() : base("Access was denied") { }
    }

    public class ContentNotFoundException : EPiServerException
    {
        public ContentNotFoundException(ContentReference contentLink)
            : base("Content with id " + contentLink + " was not found")
        {
            ContentLink = contentLink;
        }

        public ContentNotFoundException(Guid contentGuid)
            : base("Content with guid " + contentGuid + " was not found")
        {
        }

        public ContentReference ContentLink { get; }
    }
}
