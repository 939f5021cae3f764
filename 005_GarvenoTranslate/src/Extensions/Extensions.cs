/*
 * Converts content properties to and from the serializable translation shapes, and builds tree
 * nodes for a page picker. On export, GetPropertyValue turns link collections into Link arrays.
 * For content areas and references it queues the referenced blocks in a shared list instead of
 * exporting them. On import, SetPropertyValue does the reverse. For Block arrays it writes each
 * block's target-language version, calling itself for the block's own properties.
 */
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Internal;
using EPiServer;
using EPiServer.Core;
using Garveno.Translate.Xml;
using System;
using System.Reflection;
using System.Xml;
using EPiServer.DataAnnotations;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using Link = Garveno.Translate.Xml.Link;

namespace Garveno.Translate.Extensions
{
    internal static class Extensions
    {
        /// <summary>
        /// Selected matches on ContentLink.ID alone. HasChildren loads the children through the
        /// repository just to test whether any exist.
        /// </summary>
        public static TreeNode TreeNode(this PageData data, IContentRepository cr, IEnumerable<PageData> tps)
        {
            return new TreeNode
            {
                Name = data.Name,
                HasChildren = cr.GetChildren<PageData>(data.ContentLink).Any(),
                ID = data.ContentLink.ID,
                Selected = tps.Any(x => x.ContentLink.ID == data.ContentLink.ID)
            };
        }


        /// <summary>
        /// Sets content data property to specified value
        /// </summary>
        /// <param name="propertyName">name of property</param>
        /// <param name="data">Value</param>
        public static void SetPropertyValue(this ContentData contentData, string propertyName, object data, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            // The branch is chosen by the runtime type of data; anything the first three cases do
            // not match is assigned to the property as is.
            if (data is Link[])
            {
                LinkItemCollection collection = new LinkItemCollection();
                foreach (Link link in (Link[])data)
                {
                    // A missing Target becomes a null target, but Href.Value is read
                    // unconditionally, so a missing Href throws.
                    collection.Add(new LinkItem()
                    {
                        Href = link.Href.Value,
                        Title = link.Title,
                        Target = link.Target != null ? link.Target.Value : null,
                        Text = link.Text
                    });
                }
                contentData[propertyName] = collection;
            }
            else if (data is Block[])
            {
                // propertyName is not used in this branch: each block is saved as its own content
                // item rather than assigned to contentData.
                foreach (Block block in (Block[])data)
                {
                    ContentReference cr = new ContentReference(block.Id);
                    IContentRepository _cr = ServiceLocator.Current.GetInstance<IContentRepository>();
                    // Get throws when the source-language block is missing. The target version is
                    // optional and is created as a new language branch when TryGet finds none.
                    BlockData cd = _cr.Get<BlockData>(cr, sourceLanguage);
                    BlockData translatedVersion;
                    _cr.TryGet<BlockData>(cr, targetLanguage, out translatedVersion);

                    if (translatedVersion == null)
                    {
                        translatedVersion = _cr.CreateLanguageBranch<BlockData>(cr, targetLanguage);
                    }

                    // Edits go to a writable clone because loaded content is read-only.
                    var blockToTranslate = translatedVersion.CreateWritableClone();


                    if (block.Properties.Property != null)
                    {
                        foreach (Xml.PagePropertiesProperty property in block.Properties.Property)
                        {
                            // Recurses, so Link or Block data inside the block is handled as it
                            // would be on a page.
                            blockToTranslate.SetPropertyValue(property.Id, property.Data, sourceLanguage, targetLanguage);
                        }
                    }

                    // Get array/link data source block and update TP block
                    foreach (PropertyInfo property in blockToTranslate.GetType().GetProperties()
                       .Where(x => !typeof(BlockData).GetProperties().Select(y => y.Name).Contains(x.Name))
                        .Where(x => x.PropertyType.Name == "ContentArea" || x.PropertyType.Name == "ContentReference"))
                    {
                        // Contains uses Attribute equality, which compares field values, so only
                        // an attribute equal to a default-constructed CultureSpecificAttribute
                        // matches. Such reference properties are copied unchanged from the
                        // source-language block.
                        if (property.CanWrite && property.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                        {
                            blockToTranslate[property.Name] = cd[property.Name];
                        }
                    }

                    ((IContent)blockToTranslate).Name = block.Name;
                    // SkipValidation saves even when required fields are empty;
                    // AccessLevel.NoAccess is passed as the required access level.
                    _cr.Save((IContent)blockToTranslate, SaveAction.Save | SaveAction.SkipValidation, AccessLevel.NoAccess);
                }
            }
            else if (data is XmlNode[])
            {
                // Deserializing the object-typed Data yields an XmlNode array, such as a CDATA
                // section. Only the first node's text is used, and an empty array would throw.
                contentData[propertyName] = ((XmlNode[])data)[0].Value;
            }
            else
            {
                contentData[propertyName] = data;
            }
        }

        /// <summary>
        /// Retrieve properties data
        /// </summary>
        public static object GetPropertyValue(this ContentData contentData, string propertyName, LanguageSelector sourceLanguage, List<ContentReference> blocksToBeTranslated)
        {
            object data;
            if ((data = contentData[propertyName]) == null)
            {
                return contentData.GetPropertyValue(propertyName);
            }
            else if (data.GetType() == typeof(LinkItemCollection))
            {
                LinkItemCollection lic = (LinkItemCollection)data;
                List<Link> links = new List<Link>();
                foreach (EPiServer.SpecializedProperties.LinkItem linkItem in lic)
                {
                    Link link = new Link();
                    // Href and Target are marked Translate = false, leaving Text and Title as the
                    // parts of each link open to translation.
                    link.Href = new Xml.Href() { Value = linkItem.Href, Translate = false };
                    link.Target = new Xml.Target()
                    {
                        Value = linkItem.Target,
                        Translate = false
                    };
                    link.Text = linkItem.Text;
                    link.Title = linkItem.Title;
                    links.Add(link);
                }
                return links.ToArray();
            }
            else if (data.GetType() == typeof(ContentArea) || data.GetType() == typeof(ContentReference))
            {
                List<ContentReference> contentReferences = new List<ContentReference>();
                if (data.GetType() == typeof(ContentArea))
                {
                    ((ContentArea)data).Items.ForEach(x =>
                    {
                        contentReferences.Add(x.ContentLink);
                    });
                }
                else if (data.GetType() == typeof(ContentReference))
                {
                    contentReferences.Add((ContentReference)data);
                }

                foreach (ContentReference x in contentReferences)
                {
                    // The shared list keeps each reference once across properties. Only items that
                    // load as BlockData in the source language are queued, so page references are
                    // skipped.
                    if (!blocksToBeTranslated.Contains(x))
                    {
                        IContentRepository _cr = ServiceLocator.Current.GetInstance<IContentRepository>();
                        BlockData cd;
                        _cr.TryGet<BlockData>(x, sourceLanguage, out cd);
                        if (cd != null)
                        {
                            blocksToBeTranslated.Add(x);
                        }
                    }
                }
                // Returning null makes GetPropertiesList leave this property out; the queued
                // blocks are exported separately.
                return null;
            }
            else
            {
                return contentData.GetPropertyValue(propertyName);
            }
        }
    }
}
