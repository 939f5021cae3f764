using System.Xml.Serialization;

namespace Garveno.Translate.Xml
{
    /// <summary>
    /// What a page, block or commerce node sent for translation holds in common: the blocks it
    /// includes, first as content ids and, once they are wrapped together, as nested blocks.
    /// </summary>
    public interface IAssetDtoType
    {
        int Id { get; set; }
        string Name { get; set; }
        PageProperties Properties { get; set; }
        Block[] IncludedBlocks { get; set; }
        string[] IncludedBlockIds { get; set; }
    }

    public partial class Block : IAssetDtoType
    {
        public Block[] IncludedBlocks { get; set; }
        public string[] IncludedBlockIds { get; set; }
        public string[] IncludedInPages { get; set; }
        public string InternalUrl { get; set; }
    }

    public partial class Page : IAssetDtoType
    {
        public Block[] IncludedBlocks { get; set; }
        public string[] IncludedBlockIds { get; set; }
        public string UrlSegment { get; set; }
        public string InternalUrl { get; set; }
        public string ExternalUrl { get; set; }
    }

    public partial class CommerceNode : IAssetDtoType
    {
        public Block[] IncludedBlocks { get; set; }
        public string[] IncludedBlockIds { get; set; }
        public string InternalUrl { get; set; }
    }

    /// <summary>All the assets of a project in one file, sent when assets are grouped.</summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class TranslationProject
    {
        [XmlElement("Name")]
        public string NameElement { get; set; }
        public Information Information { get; set; }
        public Page[] PageAssets { get; set; }
        public CommerceNode[] CommerceNodeAssets { get; set; }
        public Block[] BlockAssets { get; set; }
    }

    public class Information
    {
        public string SourceLanguage { get; set; }
        public TargetLanguages TargetLanguages { get; set; }
        public string SEOTranslation { get; set; }
    }

    public class TargetLanguages
    {
        public TargetLanguages()
        {
        }

        public TargetLanguages(string[] languages)
        {
            Language = languages;
        }

        [XmlElement("Language")]
        public string[] Language { get; set; }
    }

    /// <summary>A plain text value of a property, as the serializer reads it from a translated file.</summary>
    public class GenericString
    {
        [XmlText]
        public string Value { get; set; }
    }
}
