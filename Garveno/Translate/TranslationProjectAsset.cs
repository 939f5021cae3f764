/*
 * Defines a CMS content item that records one page or block's translation progress and turns it
 * into a stage. Stored fields hold the downloaded XML, the percentage, the import and publish
 * dates and the reference lists. The Status property reads them to pick a stage. ToJsonModel loads
 * the referenced content to build a short progress summary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace Garveno.Translate
{
    [ContentType(
        GUID = "F18CE385-F301-4312-A063-6E7310D40E2E",
        Description = "An individual asset (page or block) that is sent for translation to garveno")]
    [AdministrationSettings(
        GroupName = "Garveno",
        Order = 1000,
        Visible = true)]
    public class TranslationProjectAsset : BasicContent
    {
        /// <summary>
        /// Returns the private collection declared near the end of the class, not the content's own
        /// Property collection.
        /// </summary>
        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// True while that private collection is empty.
        /// </summary>
        public bool IsNull
        {
            get { return this._properties.Count == 0; }
        }

        /// <summary>
        /// Walks the content's properties and fills the dictionary the caller passes in. A
        /// block-typed property gets a nested dictionary under its name, other non-null values are
        /// stored as strings, and null values are skipped. Dictionary.Add throws if a name is
        /// already present, so passing a dictionary that already holds these names fails.
        /// </summary>
        public static Dictionary<string, object> GetAllContentProperties(IContentData content, Dictionary<string, object> result)
        {
            foreach (PropertyData property in content.Property)
            {
                if (property.GetType().IsGenericType &&
                    property.GetType().GetGenericTypeDefinition() == typeof(EPiServer.SpecializedProperties.PropertyBlock<>))
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    result.Add(property.Name, dict);
                    TranslationProjectAsset.GetAllContentProperties((IContentData)property.Value, dict);
                }
                else if (property.Value != null)
                {
                    result.Add(property.Name, property.Value.ToString());
                }
            }

            return result;
        }

        [UIHint("textarea")]
        public virtual string DownloadedXML { get; set; }



        public virtual ContentReference ItemRef { get; set; }

        public virtual int PercentageComplete { get; set; }

        public virtual bool PendingReferredAssetsCompletion { get; set; }

        public virtual string AssetID { get; set; }

        public virtual string ReferencedAssets { get; set; }
        public virtual string ReferencingContent { get; set; }

        public virtual string ReferencedContent { get; set; }

        public virtual DateTime? ImportedDate { get; set; }

        public virtual DateTime? PublishedDate { get; set; }

        /// <summary>
        /// Stored status, hidden from the editor and separate from the derived Status below.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual AssetEnum AssetStatus { get; set; }

        public virtual string TargetLanguage { get; set; }

        public virtual string EPiServerTargetLanguage { get; set; }

        [UIHint("textarea")]
        public virtual string Log { get; set; }




        /// <summary>
        /// Derived from other fields and not stored, because of [Ignore]. Checks run in order:
        /// missing XML or progress other than 100 gives InTranslation; 100 with no ImportedDate
        /// gives ReadyForImport; imported but not published gives Imported; anything else gives
        /// Published. Example: 100%, XML present, ImportedDate set and PublishedDate null returns
        /// Imported.
        /// </summary>
        [Ignore]
        public AssetEnum Status
        {
            get
            {
                if (string.IsNullOrEmpty(this.DownloadedXML) || this.PercentageComplete != 100)
                {
                    return AssetEnum.InTranslation;
                }
                else if (this.PercentageComplete == 100)
                {
                    if (!this.ImportedDate.HasValue)
                    {
                        return AssetEnum.ReadyForImport;
                    }
                        
                }
                
                if (this.ImportedDate.HasValue)
                {
                    if (!this.PublishedDate.HasValue)
                    {
                        return AssetEnum.Imported;
                    }
                    
                }

                return AssetEnum.Published;
                
            }
        }

        private PropertyDataCollection _properties = new PropertyDataCollection();

        /// <summary>
        /// Loads the item by ItemRef and reads its content name for the name. Progress is
        /// rendered as text, so 40 becomes "40%".
        /// </summary>
        internal TranslationProjectAssetJson ToJsonModel(IContentRepository cr)
        {
            IContentData page = cr.Get<IContentData>(this.ItemRef);
            return new TranslationProjectAssetJson()
            {
                ID = this.ItemRef.ID,
                Name = ((IContent)page).Name,
                Status = this.PercentageComplete.ToString() + "%"
            };
        }
    }
}
