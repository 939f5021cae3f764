/*
 * Holds extension methods that move content between EPiServer objects and the translation XML
 * model. TreeNode builds the node shown in the selection tree, including which languages exist and
 * which are missing. GetPropertyValue reads a property for export. It turns link collections into
 * Link arrays and queues referenced blocks in a list the caller supplies instead of returning
 * them. SetPropertyValue and SetCompositeBlockPropertyValue write imported values back and save
 * translated blocks in their target-language branch.
 */
using System.Xml;
using Castle.Core.Internal;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using Garveno.Translate.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Garveno.Translate.Extensions
{
    internal static class Extensions
    {
        /// <summary>
        /// Example: with availableLanguages en, sv, de and versions in en, en, sv,
        /// TranslatedLanguages is en, sv and MissingLanguages is de.
        /// </summary>
        public static TreeNode TreeNode(this ContentData data, IContentRepository cr, IEnumerable<ContentData> tps, string[] availableLanguages,  bool isCommerce = false)
        {
            var node = new TreeNode();
			node.Name = data.Name;
			// Only PageData children count, so a node whose children are all other content types
			// reports no children.
			node.HasChildren = cr.GetChildren<PageData>(data.ContentLink).Any();
			node.ID = data.ContentLink.ID.ToString();
			if (isCommerce)
			{
				// The 'c' prefix marks a catalog node, so later calls route it through
				// ContentReferenceHelper to the commerce catalog.
				node.ID = "c" + node.ID;
			}
            // A node is Selected when any project asset has the same numeric ID. Null assets are
            // skipped.
            node.Selected = tps.Any(x => x != null && x.ContentLink.ID == data.ContentLink.ID);
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            node.TranslatedLanguages = versionRepository.List(data.ContentLink).Select(v => v.LanguageBranch).Distinct().ToArray();
            node.MissingLanguages = availableLanguages.Where(l => node.TranslatedLanguages.All(tl => tl != l)).ToArray();
            return node;
        }

		public static void SetCompositeBlockPropertyValue(this ContentData contentData, string propertyName, object data, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            // propertyName has the form block.property, e.g. "Hero.Title". A name without a dot
            // leaves no second element, so elements[1] throws.
            var elements = propertyName.Split(new[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);

            string blockName = elements[0];
            string subPropertyName = elements[1];

			// A missing block is skipped silently. Otherwise the value is written through
			// SetPropertyValue on the block itself.
			if (contentData[blockName] != null)
				SetPropertyValue((ContentData)contentData[blockName], subPropertyName, data, sourceLanguage, targetLanguage);
        }

        public static void SetPropertyValue(this ContentData contentData, string propertyName, object data, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {

            if (data is Block[])
            {

				// create a translatable copy to be able to write translated content without affecting the acctive blocks
				foreach (var item in (Block[])data)
				{
					var itemRef = new ContentReference(item.Id);
					var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

					var originalBlockData = contentRepository.Get<BlockData>(itemRef, sourceLanguage);
					var blockData = contentRepository.Get<BlockData>(itemRef, targetLanguage);

					// A block without a version in the target language gets a new language branch
					// to hold the translation.
					if (blockData == null)
						blockData = contentRepository.CreateLanguageBranch<BlockData>(itemRef, targetLanguage);


					var temporaryContent = blockData.CreateWritableClone();

                    if (item.Properties.Property != null)
                    {
                        foreach (var blockProperty in item.Properties.Property)
                        {
                            // Each translated sub-property is written by recursing, so nested
                            // block or link arrays go through the same dispatch.
                            temporaryContent.SetPropertyValue(blockProperty.Id, blockProperty.Data, sourceLanguage, targetLanguage);
                        }
                    }

					// Selects ContentArea and ContentReference properties declared on the block
					// type beyond those of BlockData itself, matched by type name.
					var props = ((object)temporaryContent).GetType().GetProperties().Where(x => !typeof(BlockData).GetProperties().Select(y => y.Name).Contains(x.Name)).Where(x => x.PropertyType.Name == "ContentArea" || x.PropertyType.Name == "ContentReference");
					foreach (var prop in props)
					{
						if (prop.CanWrite)
						{
							// Attribute equality compares field values, so this matches a
							// CultureSpecificAttribute equal to a default-constructed one. Those
							// references are copied from the source-language version.
							var culture = System.Attribute.GetCustomAttributes(prop).Contains(new CultureSpecificAttribute());

						    if (culture)
						    {
                                temporaryContent[prop.Name] = originalBlockData[prop.Name];
						    }
						}
					}

					((IContent)temporaryContent).Name = item.Name;
                    // The block is saved without publishing. ForceCurrentVersion writes into the
                    // current version instead of creating another one.
                    contentRepository.Save((IContent)temporaryContent, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Save, EPiServer.Security.AccessLevel.NoAccess);
                }
            }
            else if (data is Link[])
            {
                LinkItemCollection links = new LinkItemCollection();

                foreach (var link in (Link[])data)
                {
                    links.Add(new LinkItem()
                    {
                        Href = link.Href.Value,
                        Title = link.Title,
                        Target = (link.Target != null ? link.Target.Value : null),
                        Text = link.Text
                    });
                }

                contentData[propertyName] = links;
            }
            else if (data is XmlNode[])
            {
                // Only the first node's Value is used, and any further nodes are ignored.
                contentData[propertyName] = ((XmlNode[])data)[0].Value;
            }
            else
            {
                contentData[propertyName] = data;
            }
        }

		/// <summary>
		/// Returns null for missing or empty properties and for block references. Block references
		/// are added to blocksToBeTranslated instead, so the caller can export them separately.
		/// </summary>
		public static object GetPropertyValue(this IContent contentData, string propertyName, LanguageSelector sourceLanguage, List<ContentReference> blocksToBeTranslated)
        {
			var data = contentData.Property[propertyName];

            if (data == null)
                return null;

            if (data.Value == null)
                return null;

            var value = data.Value;

            if (value.GetType() == typeof(LinkItemCollection))
            {
                LinkItemCollection links = value as LinkItemCollection;
                List<Link> translationLinks = new List<Link>();
                foreach (LinkItem link in links)
                {
                   // Href and Target are marked Translate = false, so only Text and Title are
                   // offered for translation.
                   translationLinks.Add(new Link()
                   {
                       Href = new Href() {Value = link.Href, Translate = false},
                       Target = new Target() {Value = link.Target, Translate = false},
                       Text = link.Text,
                       Title = link.Title
                   });
                }
                return translationLinks.ToArray();
            }
			else if (value.GetType() == typeof(ContentArea) || value.GetType() == typeof(ContentReference))
			{
			    // handle blocks inside content areas as well as top level block
                var references = new List<ContentReference>();

			    if (value.GetType() == typeof (ContentArea))
			    {
                    var resultBlock = (ContentArea)value;
                    resultBlock.Items.ForEach(x => { references.Add(x.ContentLink); });
			    }
			    else if (value.GetType() == typeof (ContentReference))
			    {
			        references.Add((ContentReference) value);
			    }

			    foreach (var property in references)
			    {
                    // The list doubles as a visited set, so a block reached twice is queued once.
                    // References that do not load as BlockData in the source language, such as
                    // pages, are not queued.
                    if (blocksToBeTranslated.Contains(property)) continue;
                    var result = ServiceLocator.Current.GetInstance<IContentRepository>().TryGet<BlockData>(property,sourceLanguage, out var blockData);
			        if (blockData != null)
			        {
			            blocksToBeTranslated.Add(property);
			        }
                }
				
                // translation project asset inside the GetPropertyValue are taking care of translation block properties
                return null;
			}

            var contentDataOut = contentData as ContentData;
            if (contentDataOut == null)
                return null;

            // Any other value is read through ContentData. IContent that is not ContentData yields
            // null.
            return contentDataOut.GetPropertyValue(propertyName);
        }
    }
}
