/*
 * XML shape of a link item. Href and Target hold their value as element text plus a Translate
 * attribute, while Text and Title carry no such attribute.
 */
using System.Xml.Serialization;

namespace Garveno.Translate.Xml
{
    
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
}
