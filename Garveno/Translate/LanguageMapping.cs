/*
 * Converts language codes between EPiServer form and ClayTablet form. Both directions first look
 * in an optional mapping XML, which is deserialized on every call. They fall back to a fixed table
 * when the XML is null, holds no matching entry, or the entry lacks the wanted code. The two
 * fallbacks mirror each other: a listed short code maps to a Language constant and back, zh-CHS
 * and zh-CN swap, any other code containing a hyphen passes through unchanged, and anything else
 * throws.
 */
using com.garnonex.model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Garveno.Translate
{
    public class LanguageXml
    {
        public List<LanguageMapper> Languages { get; set; }
    }

    public class LanguageMapper
    {
        public string EPiServer { get; set; }
        public string ClayTablet { get; set; }
    }
    public static class LanguageMapping
    {
        /// <summary>
        /// Maps an EPiServer code to a ClayTablet code. With a null mapping XML, "sv" yields
        /// Language.Swedish, "en-GB" is not in the table but contains a hyphen so it comes back
        /// unchanged, and "xx" throws.
        /// </summary>
        public static string Get(string langString, string languageMappingXml)
        {
            if (languageMappingXml != null)
            {
                var result =
                    DeserializeLanguageXml(languageMappingXml).Language.FirstOrDefault(x => x.EPiServer.Equals(langString));
                if (result == null)
                {
                    return GetFallBack(langString);
                }
                if (result.ClayTablet != null)
                {
                    return result.ClayTablet;
                }
            }
            return GetFallBack(langString);

        }


        public static string GetEpiCode(string clayTabletlangString, string languageMappingXml)
        {
            if (languageMappingXml != null)
            {
                // The static string.Equals lets entries with a null ClayTablet value simply fail
                // to match.
                var result =
                    DeserializeLanguageXml(languageMappingXml).Language.FirstOrDefault(x => string.Equals(x.ClayTablet, clayTabletlangString));
                if (result == null)
                {
                    return GetClayTabletFallBack(clayTabletlangString);
                }
                if (result.EPiServer != null)
                {
                    return result.EPiServer;
                }
            }
            return GetClayTabletFallBack(clayTabletlangString);

        }

        /// <summary>
        /// Compares against the Language constants first, so a code equal to one of them maps to
        /// its short EPiServer code before the hyphen pass-through is tried.
        /// </summary>
        private static string GetClayTabletFallBack(string langString)
        {
            if (langString == Language.Swedish)
            {
                return "sv";
            }
            if (langString == Language.English_US)
            {
                return "en";
            }
            if (langString == Language.German)
            {
                return "de";
            }
            if (langString == Language.French)
            {
                return "fr";
            }
            if (langString == Language.Spanish)
            {
                return "es";
            }
            if (langString == Language.Norwegian)
            {
                return "no";
            }
            if (langString == Language.Danish)
            {
                return "da";
            }
            if (langString == Language.Finnish)
            {
                return "fi";
            }
            if (langString == Language.Dutch)
            {
                return "nl";
            }
            if (langString == Language.Polish)
            {
                return "pl";
            }
            if (langString == Language.Italian)
            {
                return "it";
            }
            if (langString == "zh-CN")
            {
                return "zh-CHS";
            }
            if (langString.Contains('-'))
            {
                return langString;
            }
            throw new Exception(
                 "Language code not found, language code specifying both language and country must be used (Or use EPiServer standard languages en/de/fr/es/sv/no/da/fi/nl");

        }

        private static string GetFallBack(string langString)
        {
            switch (langString)
            {
                case "sv": return Language.Swedish;
                case "en": return Language.English_US;
                case "de": return Language.German;
                case "fr": return Language.French;
                case "es": return Language.Spanish;
                case "no": return Language.Norwegian;
                case "da": return Language.Danish;
                case "fi": return Language.Finnish;
                case "nl": return Language.Dutch;
                case "pl": return Language.Polish;
                case "it": return Language.Italian;
                case "zh-CHS": return "zh-CN";
            }
            // Codes outside the switch pass through only if they look like language-country pairs:
            // "pt" has no hyphen and throws below, while "pt-BR" is returned as is.
            if (langString.Contains('-'))
            {
                return langString;
            }
            throw new Exception(
                "Language code not found, language code specifying both language and country must be used (Or use EPiServer standard languages en/de/fr/es/sv/no/da/fi/nl");
        }

        /// <summary>
        /// Builds a new XmlSerializer on each call and reads the whole string. Malformed XML, or a
        /// root that does not match Languages, makes Deserialize throw InvalidOperationException,
        /// which neither Get nor GetEpiCode catches.
        /// </summary>
        public static Languages DeserializeLanguageXml(string languageXml)
        {
            XmlSerializer languageSerializer = new XmlSerializer(typeof(Languages));

            var xi = languageXml;
            Languages returnedAsset = new Languages();

            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xi)))
            {
                returnedAsset = (Languages)languageSerializer.Deserialize(reader);
            }

            return returnedAsset;

        }
    }
}
