/*
 * Plain models serialized to the client. A project carries its page and block asset lists and
 * available languages; asset entries carry id, status, name and a deleted flag. Language entries
 * are code-and-name pairs, as filled by EditorStore.Get. Tree nodes carry selection flags and
 * language and block lists.
 */
using System.Collections.Generic;

namespace Garveno.Translate
{
    public class TranslationProjectJson
    {
        public int ID { get; set; }
        public string Status { get; set; }
        public List<TranslationProjectAssetJson> Assets { get; set; }
        public List<TranslationProjectAssetJson> BlockAssets { get; set; }
        public bool Editable { get; set; }
        public List<LanguageJson> AvailableLanguages { get; set; }


        /// <summary>
        /// Both asset lists start empty, so callers can add items without null checks.
        /// AvailableLanguages stays null until it is set.
        /// </summary>
        public TranslationProjectJson()
        {
            Assets = new List<TranslationProjectAssetJson>();
            BlockAssets = new List<TranslationProjectAssetJson>();
        }
    }

    public class TranslationProjectAssetJson
    {
        public int ID { get; set; }
        public string Status { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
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
        public bool Selectable { get; set; }
        public string[] MissingLanguages { get; set; }
        public string[] TranslatedLanguages { get; set; }
        public string[] ReferencedBlocks { get; set; }
    }
}
