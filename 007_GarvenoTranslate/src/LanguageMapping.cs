/*
 * Maps an EPiServer language code to the code ClayTablet expects. Get first looks the code up in
 * an optional mapping XML deserialized into Languages and takes the ClayTablet value of the first
 * entry whose EPiServer value equals it. When there is no XML, no match or a null ClayTablet
 * value, it falls back to a fixed table of two-letter codes. A code outside that table is returned
 * unchanged when it contains a hyphen, such as en-US, and otherwise causes an exception.
 */
using com.garnonex.model;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Garveno.Translate
{
    public class LanguageXml
    {
        public System.Collections.Generic.List<LanguageMapper> Languages { get; set; }
    }

    public class LanguageMapper
    {
        public string EPiServer { get; set; }
        public string ClayTablet { get; set; }
    }

    public static class LanguageMapping
    {
        public static string Get(string langString, string languageMappingXml)
        {
            if (languageMappingXml != null)
            {
                var xml = DeserializeLanguageXml(languageMappingXml);
                // string.Equals is ordinal and case-sensitive, so "EN" does not match an entry for
                // "en". A null Language list yields null here and leads to the fallback.
                var lang = xml.Language?.FirstOrDefault(x => x.EPiServer.Equals(langString));

                if (lang == null)
                {
                    //No language have been set in admin mode but user have anyway put a country code e.g. en-US in web.config
                    return GetFallBack(langString);
                }

                var clayLang = lang.ClayTablet;

                if (clayLang != null)
                {
                    return clayLang;
                }
            }

            return GetFallBack(langString);
        }

        private static string GetFallBack(string langString)
        {
            string language;
            switch (langString)
            {
                case "sv":
                    language = Language.Swedish;
                    break;
                case "en":
                    language = Language.English_US;
                    break;
                case "de":
                    language = Language.German;
                    break;
                case "fr":
                    language = Language.French;
                    break;
                case "es":
                    language = Language.Spanish;
                    break;
                case "no":
                    language = Language.Norwegian;
                    break;
                case "da":
                    language = Language.Danish;
                    break;
                case "fi":
                    language = Language.Finnish;
                    break;
                case "nl":
                    language = Language.Dutch;
                    break;
                case "pl":
                    language = Language.Polish;
                    break;
                case "it":
                    language = Language.Italian;
                    break;
                // zh-CHS is the one case that maps to a literal code rather than a Language
                // constant.
                case "zh-CHS":
                    language = "zh-CN";
                    break;
                default:
                    // If no code was matched then return code if forecfully set by malicious adminnistrator, else throw excption
                    if (langString.Contains('-'))
                    {
                        language = langString;
                    }
                    else
                    {
                        throw new Exception("Language code not found, language code specifying both language and country must be used (Or use EPiServer standard languages en/de/fr/es/sv/no/da/fi/nl");
                    }

                    break;
            }
            return language;
        }

        /// <summary>
        /// Throws if the string is not XML that matches the Languages type. Get only calls it with
        /// a non-null string. The empty instance created first is replaced by the deserialized
        /// result whenever deserialization succeeds.
        /// </summary>
        public static Languages DeserializeLanguageXml(string languageXml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Languages));
            Languages languageMappings = new Languages();
            
            using (XmlReader reader = XmlReader.Create(new StringReader(languageXml)))
            {
                languageMappings = (Languages)serializer.Deserialize(reader);
            }

            return languageMappings;
        }

    }
}
