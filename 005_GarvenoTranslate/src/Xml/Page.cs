/*
 * XML shapes for an exported page: ID and name as attributes, source and target languages, and a
 * flat list of property records. PagePropertiesProperty.Data holds an untyped value and wraps
 * strings containing markup characters in CDATA when read.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Garveno.Translate.Xml
{
    [XmlType(AnonymousType=true)]
    [XmlRoot(Namespace="", IsNullable=false)]
    public class Page
    {
        public PageProperties Properties { get; set; }

        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }

    [XmlType(AnonymousType=true)]
    public class PageProperties
    {

        public PagePropertiesInformation Information { get; set; }

        /// <summary>
        /// Each record is a Property element directly under Properties, with no wrapping array
        /// element.
        /// </summary>
        [XmlElement("Property")]
        public PagePropertiesProperty[] Property { get; set; }
    }

    [XmlType(AnonymousType=true)]
    public class PagePropertiesInformation
    {
        public string SourceLanguage { get; set; }

        public string TargetLanguage { get; set; }
    }

    [XmlType(AnonymousType=true)]
    public class PagePropertiesProperty
    {
        private object _data;

        public object Data
        {
            get
            {
                if (_data is string)
                {
                    string strValue = (string) _data;

                    // A string containing any of < > ' " & comes back as a single CDATA section,
                    // so a & b is written unescaped inside CDATA; other values are returned
                    // unchanged.
                    if (System.Text.RegularExpressions.Regex.Match(strValue, @"<|>|'|""|&").Success)
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        return new XmlNode[] {xmlDocument.CreateCDataSection(strValue)};
                    }
                }
                return _data;
            }
            set
            {
                // An assigned CDATA section is stored as its text, so a later read wraps it again.
                if (value is XmlCDataSection)
                {
                    _data = ((XmlCDataSection) value).Value;
                }
                else
                {
                    _data = value;
                }
            }
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public bool Translate { get; set; }
    }
}
