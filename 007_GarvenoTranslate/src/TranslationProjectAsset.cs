using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.SpecializedProperties;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using EPiServer;

namespace Garveno.Translate
{
    /// <summary>
    /// Holds the individual assets for a TranslationProject
    /// </summary>
    [AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    [ContentType(Description = "An individual asset (page or block) that is sent for translation to garveno")]
    public class TranslationProjectAsset : IContent
    {
        
        /// <summary>
        /// Holds the translated XML as received for this asset.
        /// </summary>
        public virtual string DownloadedXML { get; set; }

        /// <summary>
        /// Id of the asset being sent for translation
        /// </summary>
        public virtual ContentReference Item { get; set; }
        
        /// <summary>
        /// Percentage of completeness of translation of this asset
        /// </summary>
        public virtual int PercentageComplete { get; set; }

        /// <summary>
        /// whether the referred page asset has filetype that has not "xhtml" which status set to false
        /// </summary>
        public virtual bool PendingReferredAssetsCompletion { get; set; }

        public virtual string AssetID { get; set; }

        /// <summary>
        /// Referenced assets data
        /// </summary>
        public virtual string ReferencedAssets { get; set; }

        /// <summary>
        /// Date when this asset was imported
        /// </summary>
        public virtual DateTime? ImportedDate { get; set; }

        /// <summary>
        /// Date when this asset was published
        /// </summary>
        public virtual DateTime? PublishedDate { get; set; }

        /// <summary>
        /// Target language of this asset
        /// </summary>
        public virtual string TargetLanguage { get; set; }

        public virtual string EPiServerTargetLanguage { get; set; }

        public PropertyDataCollection Property
        {
            get { return _properties; }
        }

        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }

        public bool IsNull
        {
            get { return _properties.Count == 0; }
        }

        readonly PropertyDataCollection _properties = new PropertyDataCollection();

        /// <summary>
        /// Same flattening as TranslationProject: nested dictionaries for blocks, strings for other
        /// values, null values skipped, and a duplicate name throws.
        /// </summary>
        public static Dictionary<string, object> GetAllContentProperties(IContentData content, Dictionary<string, object> result)
        {
            foreach (var prop in content.Property)
            {
                if (prop.GetType().IsGenericType &&
                    prop.GetType().GetGenericTypeDefinition() == typeof(PropertyBlock<>))
                {
                    var dic = new Dictionary<string, object>();
                    result.Add(prop.Name, dic);
                    GetAllContentProperties((IContentData)prop.Value, dic);
                }
                else
                    if (prop.Value != null)
                    {
                        result.Add(prop.Name, prop.Value.ToString());
                    }
            }
            return result;
        }

        public ContentReference ContentLink { get; set; }

        public ContentReference ParentLink { get; set; }

        [ScaffoldColumn(false)]
        public Guid ContentGuid { get; set; }

        public int ContentTypeID { get; set; }

        public bool IsDeleted { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Reads the PageName property, so the referenced content must have that property with a
        /// value, or this throws.
        /// </summary>
        internal TranslationProjectAssetJson ToJsonModel(IContentRepository cr)
        {
            IContentData toJson = cr.Get<IContentData>(Item);

            return new TranslationProjectAssetJson()
            {
                ID = Item.ID,
                Name = toJson.Property["PageName"].Value.ToString(),
                Status = this.PercentageComplete + "%"
            };
        }
    }
}
