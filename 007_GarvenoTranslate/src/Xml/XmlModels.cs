/*
 * Defines the shapes written to and read from the translation XML: a root holding language
 * information and a run of Property elements. Each element carries Id, Type and Translate
 * attributes, with its value as content.
 */
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Garveno.Translate.Xml;

namespace Garveno.Translate.Xml
{
	[XmlType(AnonymousType = true)]
	public class PageProperties
	{
		public PagePropertiesInformation Information { get; set; }
		/// <summary>
		/// Serialized as repeated Property elements directly under the root, with no wrapping array
		/// element.
		/// </summary>
		[XmlElement("Property")]
		public PagePropertiesProperty[] Property { get; set; }
	}

	[XmlType(AnonymousType = true)]
	public class PagePropertiesInformation
	{
		public string SourceLanguage { get; set; }
		public string TargetLanguage { get; set; }
		public string SEOTranslation { get; set; }
	}

	[XmlType(AnonymousType = true)]
	public class PagePropertiesProperty
	{
		[XmlAttribute]
		public string Id { get; set; }
		[XmlAttribute]
		public string Type { get; set; }
		[XmlAttribute]
		public bool Translate { get; set; }

		private object _data;

		/// <summary>
		/// Strings containing &lt;, &gt;, ', " or &amp; come back as a one-element CDATA node array
		/// so the serializer writes a CDATA section; for example, "a &amp; b" becomes &lt;![CDATA[a
		/// &amp; b]]&gt;. The setter unwraps such a node back to a plain string.
		/// </summary>
		public object Data
		{
			get
			{
				if (_data is string)
				{
					var dataString = (string)_data;
					if (Regex.Match(dataString, (@"<|>|'|""|&")).Success)
					{
						var dataDoc = new XmlDocument();
						return new XmlNode[] { dataDoc.CreateCDataSection(dataString) };
					}

					return _data;
				}

				return _data;
			}
			set
			{
				if (value is XmlCDataSection)
				{
					_data = ((XmlCDataSection)value).Value;
				}
				else if (value is XmlNode[] && ((XmlNode[])value).Length == 1 && ((XmlNode[])value)[0] is XmlCDataSection)
				{
					_data = ((XmlCDataSection)((XmlNode[])value)[0]).Value;
				}
				else
				{
					_data = value;
				}
			}
		}
	}
}
