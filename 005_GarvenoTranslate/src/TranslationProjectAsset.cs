/*
 * Defines the CMS content type for one item sent for translation, read back by TranslationProject
 * as its children. It tracks the referenced item, the target language, the completion percentage,
 * the downloaded XML and the import and publish dates. It converts itself into the same asset JSON
 * model that the project builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.SpecializedProperties;

namespace Garveno.Translate {
    [ContentType(Description = "An individual asset (page or block) that is sent for translation to garveno"), AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    public class TranslationProjectAsset : IContent {
        public virtual string DownloadedXML { get; set; }
        /// <summary>
        /// TranslationProject.ToJsonModel matches assets to pages by this reference's ID alone.
        /// </summary>
        public virtual ContentReference Item { get; set; }
        /// <summary>
        /// Shown in the JSON models as a percentage string, so 40 becomes "40%".
        /// </summary>
        public virtual int PercentageComplete { get; set; }
        public virtual bool PendingReferredAssetsCompletion { get; set; }
        public virtual string AssetID { get; set; }
        public virtual string ReferencedAssets { get; set; }

        public virtual DateTime? ImportedDate { get; set; }
        public virtual DateTime? PublishedDate { get; set; }

        public virtual string TargetLanguage { get; set; }

        #region Implementation of IPropertyAccessor

        /// <summary>
        /// A per-instance empty collection shared by Property and Properties, and IsNull is true
        /// while it stays empty.
        /// </summary>
        PropertyDataCollection _properties = new PropertyDataCollection();

        public PropertyDataCollection Property => _properties;
        public PropertyDataCollection Properties => _properties;
        public bool IsNull => _properties.Count == 0;
        /// <summary>
        /// The same walk as TranslationProject.GetAllContentProperties: blocks become nested
        /// dictionaries, other non-null values are stored as text, and a repeated name throws.
        /// </summary>
        public static Dictionary<string, object> GetAllContentProperties(IContentData content, Dictionary<string, object> result) {
            foreach (var property in content.Property) {

                if (property.GetType().IsGenericType &&
                    property.GetType().GetGenericTypeDefinition() == typeof(PropertyBlock<>))
                {
                    var blockProps = new Dictionary<string, object>();
                    result.Add(property.Name, blockProps);
                    GetAllContentProperties((IContentData)property, blockProps);
                }
                else
                {
                    if (property.Value != null)
                    {
                        result.Add(property.Name, property.Value.ToString());
                    }
                }
            }
            return result;
        }
        #endregion

        public virtual string EPiServerTargetLanguage { get; set; }

        #region Implementation of IReadOnly<IContentData>

        public ContentReference ContentLink { get; set; }

        public ContentReference ParentLink { get; set; }

        [ScaffoldColumn(false)]
        public Guid ContentGuid { get; set; }

        public int ContentTypeID { get; set; }

        public bool IsDeleted { get; set; }

        public string Name { get; set; }

        #endregion

        /// <summary>
        /// Loads Item and reads its PageName property as the display name. Unlike the project's
        /// version, the status here is always a percentage, so 0 shows as "0%" rather than empty.
        /// </summary>
        internal TranslationProjectAssetJson ToJsonModel(IContentRepository cr)
        {
            var data = cr.Get<IContentData>(Item);
            var obj = new TranslationProjectAssetJson()
            {
                ID = Item.ID,
                Name = data.Property["PageName"].Value.ToString(),
                Status = $"{PercentageComplete}%"
            };
            return obj;
        }
    }
}
