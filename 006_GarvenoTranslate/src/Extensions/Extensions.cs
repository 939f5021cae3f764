/*
 * Converts EPiServer content to and from the translation XML model and builds tree nodes for
 * content pickers. TreeNode and BlockTreeNode describe a page or block for a tree, including which
 * language branches exist and which of the given languages are missing. GetPropertyValue turns a
 * property into an XML-ready value. Link collections become link arrays. Content areas and
 * references give null, and the blocks they point to are added to a list the caller passes in.
 * SetPropertyValue does the reverse on import, and for Block arrays writes each block's target
 * language branch, recursing into its properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Castle.Core.Internal;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using Garveno.Translate.Xml;

namespace Garveno.Translate.Extensions
{
    internal static class Extensions
    {
        /// <summary>
        /// Builds a tree node for a page; the language lists come from every stored version of the
        /// page, not only published ones.
        /// </summary>
        public static TreeNode TreeNode(this PageData data, IContentRepository contentRepository, IEnumerable<IContent> alreadyAddedContent, LanguageSelector languageSelector, string[] availableLanguages)
        {
            var node = new TreeNode();
            node.Name = data.Name;
            // Child pages are loaded only to learn whether any exist.
            node.HasChildren = contentRepository.GetChildren<PageData>(data.ContentLink).Any();
            node.ID = data.ContentLink.ID.ToString();
            // Selection is matched on the numeric ID alone, so the work ID and provider of the
            // reference play no part.
            node.Selected = alreadyAddedContent.Any(x => x.ContentLink.ID == data.ContentLink.ID);
            node.Selectable = true;
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            // Distinct language branches over all versions, e.g. versions in en, en and sv give
            // [en, sv].
            node.TranslatedLanguages = versionRepository.List(data.ContentLink).Select(v => v.LanguageBranch).Distinct().ToArray();
            // Available languages that have no version at all; with available [en, sv, de] and
            // translated [en, sv] this gives [de].
            node.MissingLanguages = availableLanguages.Where(l => node.TranslatedLanguages.All(tl => tl != l)).ToArray();
            // IDs of the content that TreeStoreHelper.GetReferencedContent returns for this page
            // in the given language, starting from a fresh empty list for each node.
            node.ReferencedBlocks = FenbeRio.EPiServer75.Workspace.Helpers.TreeStoreHelper.GetReferencedContent(data, contentRepository, languageSelector, new List<ContentReference>()).Select(cr => cr.ID.ToString()).ToArray();

            return node;
        }

        /// <summary>
        /// Same node shape for any content, without referenced blocks; HasChildren checks all child
        /// content, not only pages.
        /// </summary>
        public static TreeNode BlockTreeNode(this IContent data, IContentRepository cr, IEnumerable<IContent> alreadyAddedContent, string[] availableLanguages)
        {
            var node = new TreeNode();
            node.Name = data.Name;
            node.HasChildren = cr.GetChildren<IContent>(data.ContentLink).Any();
            node.ID = data.ContentLink.ID.ToString();
            node.Selected = alreadyAddedContent.Any(x => x.ContentLink.ID == data.ContentLink.ID);
            // Content that is not a block still gets a node but cannot be selected.
            node.Selectable = data is BlockData;
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            node.TranslatedLanguages = versionRepository.List(data.ContentLink).Select(v => v.LanguageBranch).Distinct().ToArray();
            node.MissingLanguages = availableLanguages.Where(l => node.TranslatedLanguages.All(tl => tl != l)).ToArray();

            return node;
        }

        /// <summary>
        /// Writes an imported value into a property, choosing the conversion by the runtime type of
        /// data as it comes out of XML deserialization.
        /// </summary>
        public static void SetPropertyValue(this ContentData contentData, string propertyName, object data, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            // A link array becomes a new LinkItemCollection that replaces the whole stored
            // collection.
            if (data is Link[])
            {

                var links = new LinkItemCollection();
                foreach (var item in (Link[])data)
                {
                    links.Add(new LinkItem
                    {
                        Href = item.Href.Value,
                        Title = item.Title,
                        Target = item.Target != null ? item.Target.Value : null,
                        Text = item.Text
                    });
                }
                contentData[propertyName] = links;
            }
            else if (data is Block[])
            {
                // Block arrays are not stored on the property: each block is written to its own
                // target language branch and saved, and propertyName is not used here.
                var blocks = (Block[])data;
                foreach (var block in blocks)
                {
                    var contentRef = new ContentReference(block.Id);
                    var cr = ServiceLocator.Current.GetInstance<IContentRepository>();

                    // The source version supplies the content area and reference values copied
                    // further down.
                    var sourceLanguageBlock = cr.Get<BlockData>(contentRef, sourceLanguage);
                    // If reading the target branch gives null, a new language branch is created
                    // for the block.
                    var targetLanguageBlock = cr.Get<BlockData>(contentRef, targetLanguage) ?? cr.CreateLanguageBranch<BlockData>(contentRef, targetLanguage);
                    // Loaded content is read-only in EPiServer, so all changes go to a writable
                    // clone.
                    var targetWritableBlock = (BlockData)targetLanguageBlock.CreateWritableClone();

                    // A block sent with no Property elements keeps its existing values, apart from
                    // the copied references and the name.
                    if (block.Properties.Property != null)
                    {
                        foreach (var prop in block.Properties.Property)
                        {
                            // Recursion applies the same type-based conversion to each translated
                            // block property, keyed by the property name held in Id.
                            SetPropertyValue(targetWritableBlock, prop.Id, prop.Data, sourceLanguage, targetLanguage);
                        }
                    }

                    // Reflection lists the block type's own properties, leaving out those
                    // BlockData itself declares.
                    var properties = targetWritableBlock.GetType().GetProperties().Where(x => !(typeof(BlockData).GetProperties().Select(y => y.Name)).Contains(x.Name));
                    // Content areas and references are not carried in the exported data, since
                    // GetPropertyValue returns null for them, so culture-specific ones are copied
                    // from the source language instead.
                    var nonStringProperties = properties.Where(x => x.PropertyType.Name == "ContentArea" || x.PropertyType.Name == "ContentReference");

                    foreach (var nonStringProperty in nonStringProperties)
                    {
                        // Contains compares attributes by value, so a default
                        // CultureSpecificAttribute matches properties marked culture-specific with
                        // default settings.
                        if (nonStringProperty.CanWrite && nonStringProperty.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                        {
                            targetWritableBlock[nonStringProperty.Name] = sourceLanguageBlock[nonStringProperty.Name];
                        }
                    }

                    ((IContent)targetWritableBlock).Name = block.Name;
                    // Saved without validation; AccessLevel.NoAccess means the save requires no
                    // access level from the current user.
                    cr.Save((IContent)targetWritableBlock, SaveAction.Save | SaveAction.SkipValidation, AccessLevel.NoAccess);
                }
            }
            else if (data is XmlNode[])
            {
                // Text with markup characters arrives as a one-item CDATA node array and its text
                // is stored; when there are several nodes, only the first is used.
                contentData[propertyName] = ((XmlNode[])data)[0].Value;
            }
            else
            {
                // Anything else, such as a plain string, is assigned as it is.
                contentData[propertyName] = data;
            }
        }

        /// <summary>
        /// Reads a property for export in the source language; blocksToBeTranslated is shared with
        /// the caller and grows as block references are found.
        /// </summary>
        public static object GetPropertyValue(this IContent contentData, string propertyName, LanguageSelector sourceLanguage, List<ContentReference> blocksToBeTranslated)
        {
            var originalProperty = contentData.Property[propertyName];

            // Missing or empty properties fall back to the plain read at the end of the file.
            if (originalProperty == null || originalProperty.Value == null)
            {
                return GetPropertyValue(contentData, propertyName);
            }

            var originalValue = originalProperty.Value;

            // Type checks are exact, so subclasses of these types take the general path at the
            // end.
            if (originalValue.GetType() == typeof(LinkItemCollection))
            {
                var links = (LinkItemCollection)originalValue;
                var linksResult = new List<Link>();
                foreach (LinkItem item in links)
                {
                    var link = new Link();

                    // Href and Target are marked Translate false, so only Text and Title are
                    // offered for translation.
                    link.Href = new Href
                    {
                        Value = item.Href,
                        Translate = false
                    };

                    link.Target = new Target
                    {
                        Value = item.Target,
                        Translate = false
                    };

                    link.Text = item.Text;
                    link.Title = item.Title;
                    linksResult.Add(link);
                }
                return linksResult.ToArray();
            }

            // Content areas and references are not exported as data; only the blocks they point to
            // are recorded.
            if (originalValue.GetType() == typeof(ContentArea) || originalValue.GetType() == typeof(ContentReference))
            {
                var references = new List<ContentReference>();

                if (originalValue.GetType() == typeof(ContentArea))
                {
                    ((ContentArea)originalValue).Items.ForEach(x => references.Add(x.ContentLink));
                }
                else if (originalValue.GetType() == typeof(ContentReference))
                {
                    references.Add((ContentReference)originalValue);
                }

                foreach (var cr in references)
                {
                    // The list check keeps a block referenced from several places from being added
                    // twice.
                    if (!blocksToBeTranslated.Contains(cr))
                    {
                        BlockData blockData;
                        // TryGet typed as BlockData leaves blockData null for pages or other
                        // non-block content, so those references are skipped.
                        ServiceLocator.Current.GetInstance<IContentRepository>().TryGet(cr, sourceLanguage, out blockData);
                        if (blockData != null)
                            blocksToBeTranslated.Add(cr);
                    }
                }

                // Null makes GetPropertiesList leave this property out of the output.
                return null;
            }

            return GetPropertyValue(contentData, propertyName);
        }

        /// <summary>
        /// Plain read: ContentData's value lookup when the content is ContentData, otherwise the
        /// PropertyData object itself.
        /// </summary>
        private static object GetPropertyValue(this IContent content, string propertyName)
        {
            var contentData = content as ContentData;
            if (contentData != null)
            {
                return contentData.GetPropertyValue(propertyName);
            }

            return content.Property[propertyName];
        }

    }
}
