/*
 * Defines the XML serialization model for translation files: pages, commerce nodes and blocks with
 * their properties, and links whose Href and Target carry a Translate flag.
 */
using System.Xml.Serialization;
using Garveno.Translate.Xml;

namespace Garveno.Translate.Xml
{
    public partial class Block
    {
        /// <summary>
        /// Unlike Page and CommerceNode, Block has no XmlAttribute markers, so Id and Name
        /// serialize as child elements.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }

        public PageProperties Properties { get; set; }
    }

    public class Link
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public Target Target { get; set; }
        public Href Href { get; set; }
    }

    /// <summary>
    /// Serializes as an element whose text is the value and whose Translate attribute tells whether
    /// it should be translated.
    /// </summary>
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

    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class CommerceNode
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public PageProperties Properties { get; set; }
    }

    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class Page
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public PageProperties Properties { get; set; }
    }
}
