// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Web, EPiServer.Web.Routing
// and EPiServer.Editor (site definition, display channels, URLs of content).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EPiServer.Core;

namespace EPiServer.Web
{
    public class SiteDefinition
    {
        /// <summary>The site being served; the host sets it.</summary>
        public static SiteDefinition Current { get; set; } = new SiteDefinition();

        public string Name { get; set; }
        public Uri SiteUrl { get; set; }
        public ContentReference StartPage { get; set; }
    }

    public interface ISiteDefinitionRepository
    {
        IEnumerable<SiteDefinition> List();
    }

    public class SiteDefinitionRepository : ISiteDefinitionRepository
    {
        private readonly List<SiteDefinition> _sites = new List<SiteDefinition>();

        public void Save(SiteDefinition site)
        {
            _sites.Remove(site);
            _sites.Add(site);
        }

        public IEnumerable<SiteDefinition> List()
        {
            return _sites.ToList();
        }
    }

    public abstract class DisplayChannel
    {
        public abstract string ChannelName { get; }
        public abstract bool IsActive(HttpContextBase context);
    }

    /// <summary>UI hints the host's editors know.</summary>
    public static class UIHint
    {
        public const string MediaFile = "mediafile";
    }

    /// <summary>The host's own initialization module, that add-on modules depend on.</summary>
    public class InitializationModule
    {
    }
}

namespace EPiServer.Web.Routing
{
    /// <summary>
    /// Gives the public URL of content: the URL segments (names, lower case, spaces as '-') of its
    /// path below the start page.
    /// </summary>
    public class UrlResolver
    {
        private readonly IContentLoader _contentLoader;

        public UrlResolver(IContentLoader contentLoader)
        {
            _contentLoader = contentLoader;
        }

        public virtual string GetUrl(ContentReference contentLink)
        {
            var content = _contentLoader.Get<IContent>(contentLink);
            var path = new[] { content }.Concat(_contentLoader.GetAncestors(contentLink))
                .TakeWhile(c => !c.ContentLink.CompareToIgnoreWorkID(ContentReference.StartPage) && !c.ContentLink.CompareToIgnoreWorkID(ContentReference.RootPage))
                .Reverse()
                .Select(c => Uri.EscapeDataString((c.Name ?? "").Trim().ToLowerInvariant().Replace(' ', '-')));
            return "/" + string.Join("", path.Select(s => s + "/"));
        }
    }
}

namespace EPiServer.Editor
{
    public static class PageEditing
    {
        /// <summary>Whether the current request is from the edit UI; the host sets it.</summary>
        public static bool PageIsInEditMode { get; set; }

        public static string GetEditUrl(ContentReference contentLink)
        {
            return "/EPiServer/CMS/#context=epi.cms.contentdata:///" + contentLink;
        }

        public static string GetEditUrlForLanguage(ContentReference contentLink, string language)
        {
            return "/EPiServer/CMS/?language=" + language + "#context=epi.cms.contentdata:///" + contentLink;
        }
    }
}
