/*
 * Defines the XML shapes exchanged for translation and handles escaping of text values. Page and
 * CommerceNode are root elements carrying Id and Name attributes, their Properties, and the IDs of
 * included blocks, while Block elements list the pages they appear in. Each Property element
 * carries Id, Type and Translate attributes. Its Data wraps text with markup characters in CDATA
 * on the way out and unwraps it on the way in.
 */
using System;
using System.CodeDom.Compiler;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Framework.Localization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using Garveno.Translate.Extensions;

namespace Garveno.Translate.Xml
{
    public class Block
    {

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Serialized as a list of PageNativeId elements.
        /// </summary>
        [XmlArrayItem(ElementName = "PageNativeId", Type = typeof(string))]
        public string[] IncludedInPages { get; set; }

        public PageProperties Properties { get; set; }
    }

    /// <summary>
    /// Link items as produced from a LinkItemCollection; Target and Href carry a Translate
    /// attribute beside their text.
    /// </summary>
    public class Link
    {

        public string Text { get; set; }

        public string Title { get; set; }

        public Target Target { get; set; }

        public Href Href { get; set; }
    }

    public class Target
    {

        [XmlText]
        public string Value { get; set; }

        [XmlAttribute]
        public bool Translate { get; set; }
    }

    public class Href
    {

        [XmlText]
        public string Value { get; set; }

        [XmlAttribute]
        public bool Translate { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class CommerceNode
    {
        public PageProperties Properties { get; set; }
        [XmlAttributeAttribute()]
        public int Id { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlArrayItemAttribute(ElementName = "BlockNativeId", Type = typeof(string))]
        public string[] IncludedBlocks { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Page
    {

        public PageProperties Properties { get; set; }

        [XmlAttributeAttribute()]
        public int Id { get; set; }

        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <summary>
        /// Each block ID becomes a BlockNativeId element inside IncludedBlocks.
        /// </summary>
        [XmlArrayItemAttribute(ElementName = "BlockNativeId", Type = typeof(string))]
        public string[] IncludedBlocks { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true)]
    public class PageProperties
    {

        public PagePropertiesInformation Information { get; set; }

        [XmlElementAttribute("Property")]
        public PagePropertiesProperty[] Property { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true)]
    public class PagePropertiesInformation
    {

        public string SourceLanguage { get; set; }

        public string TargetLanguage { get; set; }

        public string SEOTranslation { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true)]
    public class PagePropertiesProperty
    {
        private object _Data;

        [XmlAttributeAttribute()]
        public string Id { get; set; }
        [XmlAttributeAttribute()]
        public string Type { get; set; }
        [XmlAttributeAttribute()]
        public bool Translate { get; set; }

        /// <summary>
        /// Typed as object so it can hold plain text or the XmlNode arrays that XmlSerializer uses
        /// for mixed content.
        /// </summary>
        public object Data
        {
            get
            {
                // Strings containing <, >, ', " or & are returned as a one-node CDATA array so
                // they are written unescaped, e.g. "a & b" becomes <![CDATA[a & b]]>; other values
                // are returned as stored.
                if (_Data is string)
                {
                    string stringData = (string)_Data;
                    const string regExString = @"<|>|'|""|&";
                    Match matchRegEx = Regex.Match(stringData, regExString);
                    if (matchRegEx.Success)
                    {
                        // The new document serves only as the factory for the CDATA node.
                        var doc = new XmlDocument();
                        return new XmlNode[] { doc.CreateCDataSection(stringData) };
                    }
                }
                return _Data;
            }
            set
            {
                // Deserialization hands over element content as an XmlNode array; a single CDATA
                // node is unwrapped to its string so the getter and setter round-trip.
                var nodes = value as XmlNode[];
                if (nodes != null && nodes.Length == 1 && nodes[0] is XmlCDataSection)
                {
                    value = nodes[0];
                }
                if (value is XmlCDataSection)
                {
                    _Data = ((XmlCDataSection)value).Value;
                }
                else
                {
                    // Other arrays and values are kept unchanged, which is why SetPropertyValue
                    // reads the first node's Value for node arrays.
                    _Data = value;
                }
            }
        }
    }
}
