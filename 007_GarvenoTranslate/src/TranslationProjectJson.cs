/*
 * Plain data shapes serialized to JSON for the editing UI: a translation project with its assets
 * and available languages, a pair of language code and name, and a tree node that flags missing
 * and translated languages.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using System.Collections.Generic;

namespace Garveno.Translate
{
    public class TranslationProjectJson
    {
        public int ID { get; set; }
        public string Status { get; set; }
        public List<TranslationProjectAssetJson> Assets { get; set; }
        public bool Editable { get; set; }
        public List<LanguageJson> AvailableLanguages { get; set; }
        /// <summary>
        /// Assets starts as an empty list so callers can add to it directly. AvailableLanguages
        /// stays null until it is set.
        /// </summary>
        public TranslationProjectJson()
        {
            Assets = new List<TranslationProjectAssetJson>();
        }
    }

    public class TranslationProjectAssetJson
    {
        public int ID { get; set; }
        public string Status { get; set; }
        public string Name { get; set; }
    }

    public class LanguageJson
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class TreeNode
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool HasChildren { get; set; }
        public bool Selected { get; set; }
        public string[] MissingLanguages { get; set; }
        public string[] TranslatedLanguages { get; set; }
    }
}
