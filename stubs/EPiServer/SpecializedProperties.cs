// Stand-in for the EPiServer CMS host (not the real product): EPiServer.SpecializedProperties.
using System.Collections.Generic;
using EPiServer.Core;

namespace EPiServer.SpecializedProperties
{
    public class PropertyXhtmlString : PropertyData
    {
    }

    public class PropertyLanguage : PropertyString
    {
    }

    public class LinkItem
    {
        public string Href { get; set; }
        public string Title { get; set; }
        public string Target { get; set; }
        public string Text { get; set; }
    }

    public class LinkItemCollection : List<LinkItem>
    {
        public LinkItemCollection() { }
        public LinkItemCollection(IEnumerable<LinkItem> items) : base(items) { }
    }

    public class PropertyLinkCollection : PropertyData
    {
    }

    /// <summary>A local block property; its Property collection is the block's.</summary>
    public class PropertyBlock<T> : PropertyData, IContentData where T : BlockData
    {
        public PropertyDataCollection Property
        {
            get { return (Value as ContentData)?.Property ?? new PropertyDataCollection(); }
        }
    }
}
