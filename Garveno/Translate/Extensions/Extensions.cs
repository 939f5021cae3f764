/*
 * Builds the nodes of a content selection tree for translation and converts EPiServer property
 * values to and from the translation XML model. TreeNode and BlockTreeNode fill in a node's name,
 * child flag and selection state, and work out translated and missing languages from content
 * versions. TreeNode also lists the blocks that the item references. GetPropertyValue turns values
 * into export form, and SetPropertyValue writes imported values back, following dotted property
 * paths and saving block translations into target language branches. GetReferencedContent collects
 * referenced blocks recursively and uses a list of already seen references to avoid revisiting
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Internal;
using EPiServer;
using EPiServer.Core;
using Garveno.Translate.Xml;
using EPiServer.ServiceLocation;
using EPiServer.Framework;
using EPiServer.SpecializedProperties;
using FenbeRio.Workspace.Helpers;

namespace Garveno.Translate.Extensions
{
    static class Extensions
    {
        public static Garveno.Translate.TreeNode TreeNode(this ContentData data, IContentRepository contentRepository
            , IEnumerable<IContent> alreadyAddedContent
            , LanguageSelector languageSelector
            , string[] availableLanguages
            , bool isCommerce = false)
        {
            var child = new Garveno.Translate.TreeNode();
            child.Name = ((IContent)data).Name;
            // The predicate is true for any non-null child, so the node shows children as soon as
            // any child comes back for the language selector.
            child.HasChildren = contentRepository.GetChildren<ContentData>(((IContent)data).ContentLink,languageSelector).Any(c =>c != null || c is ContentFolder);
            child.ID = ((IContent)data).ContentLink.ID.ToString();

            // Matching uses only the numeric ID, so version and provider parts of the reference
            // are ignored.
            child.Selected = alreadyAddedContent.Any(x => x.ContentLink.ID == ((IContent)data).ContentLink.ID);

            child.Selectable = true;

            if (isCommerce)
            {
                // The prefix is added after Selected is computed, so that comparison still uses
                // the plain ID; ID 42 becomes "c42".
                child.ID = "c" + child.ID;
            }

            var verRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            var versions = verRepository.List(((IContent)data).ContentLink);
            // Every stored version counts, drafts included, and duplicates collapse: versions in
            // en, en and sv give ["en","sv"].
            child.TranslatedLanguages = versions.Select(v => v.LanguageBranch).Distinct().ToArray();
            // Keeps the order of availableLanguages: available [en,sv,de] with translated [en,sv]
            // gives [de].
            child.MissingLanguages = availableLanguages.Where(l => child.TranslatedLanguages.All(tl => tl != l)).ToArray();
            // Starts with an empty seen list, so every block reachable from this item is
            // collected.
            var referencedBlocks = TreeStoreHelper.GetReferencedContent((IContent)data, contentRepository, languageSelector, new List<ContentReference>());
            // Referenced block IDs are plain numbers and never get the commerce prefix.
            child.ReferencedBlocks = referencedBlocks.Select(cr=>cr.ID.ToString()).ToArray();
            return child;
        }

        /// <summary>
        /// Node for the block tree: only blocks and folders count as children, and only blocks can
        /// be selected, so folders can be opened but not picked. Unlike TreeNode, it adds no
        /// referenced blocks and no ID prefix.
        /// </summary>
        public static Garveno.Translate.TreeNode BlockTreeNode(this IContent data, IContentRepository cr
            , IEnumerable<IContent> alreadyAddedContent
            , LanguageSelector languageSelector, string[] availableLanguages)
        {
            var child = new Garveno.Translate.TreeNode();
            child.Name = data.Name;
            try
            {
                var thisLevelItems = cr.GetChildren<IContent>(data.ContentLink, languageSelector);
                child.HasChildren = thisLevelItems.Any(c => (c is BlockData || c is ContentFolder));
            }
            catch (Exception)
            {
                // A failing child lookup is treated as a leaf rather than stopping the tree from
                // loading.
                child.HasChildren = false;
            }
            child.ID = data.ContentLink.ID.ToString();
            child.Selected = alreadyAddedContent.Any(x => x.ContentLink.ID == data.ContentLink.ID);
            child.Selectable = data is BlockData;

            var verRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            var versions = verRepository.List(data.ContentLink);
            child.TranslatedLanguages = versions.Select(v => v.LanguageBranch).Distinct().ToArray();
            child.MissingLanguages = availableLanguages.Where(l => child.TranslatedLanguages.All(tl => tl != l)).ToArray();
            return child;
        }

		/// <summary>
		/// Writes an imported value into a property. A dotted name walks into block properties:
		/// "Teaser.Heading" reads the Teaser property as ContentData and sets Heading on it.
		/// </summary>
		public static void SetPropertyValue(this ContentData contentData, string propertyName, object data, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {

            // A name that starts with a dot gives index 0 and is handled as a plain property name.
            if (propertyName.IndexOf(".") > 0)
            {
                var props = propertyName.Split(new string[] { ".", }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var c = contentData[props[0]] as ContentData;
                // Only the first segment is consumed per call, so "A.B.C" recurses with "B.C".
                var newProp = String.Join(".", props.Skip(1));
                if (c == null)
                {
                    throw new Exception(String.Format("Failed to get reference to BlockData property {0} on content {1}", props[0], contentData.GetType().Name));
                }
                SetPropertyValue(c, newProp, data, sourceLanguage, targetLanguage);
            }
            else
            {
                var propertyValueType = contentData.Property[propertyName].PropertyValueType;
                // Content area properties are never written here and are left unchanged.
                if (typeof(ContentArea).IsAssignableFrom(propertyValueType) || propertyValueType.IsSubclassOf(typeof(ContentArea)))
                {
                    return;
                }
                // The whole LinkItemCollection is replaced with one built from the imported links;
                // a missing Target becomes null.
                if (data is Link[])
                {
                    LinkItemCollection items = new LinkItemCollection();
                    foreach (Link link in (Link[])data)
                    {
                        items.Add(new LinkItem{ Href = link.Href.Value, Title = link.Title, Target = link.Target != null ? link.Target.Value : null, Text = link.Text});
                    }
                    contentData[propertyName] = items;
                }
                else if (data is Garveno.Translate.Xml.Block[])
                {
                    foreach (Garveno.Translate.Xml.Block block in (Garveno.Translate.Xml.Block[])data)
                    {
                        // The block's Id is taken as the content ID of a shared block.
                        var cref = new ContentReference(block.Id);
                        var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
                        var sourceBlock = repository.Get<BlockData>(cref, sourceLanguage);

                        var targetBlock = repository.Get<BlockData>(cref, targetLanguage);
                        // A null result means there is no branch in the target language yet, so
                        // one is created before writing.
                        if (targetBlock == null)
                        {
                            targetBlock = repository.CreateLanguageBranch<BlockData>(cref, targetLanguage);            
                        }
                        // Instances returned by the repository are read-only, so changes go
                        // through a writable clone.
                        var blockData = (BlockData)targetBlock.CreateWritableClone();

                        if (block.Properties.Property != null)
                        {
                            foreach (var property in block.Properties.Property)
                            {
                                // Each translated property goes back through this method, so
                                // dotted paths and nested blocks inside the block also work.
                                blockData.SetPropertyValue(property.Id, property.Data, sourceLanguage, targetLanguage);
                            }
                        }
                        // Reflection picks properties declared beyond BlockData's own whose type
                        // name is ContentArea or ContentReference.
                        var props = blockData.GetType().GetProperties()
                            .Where(x => (!(typeof(BlockData).GetProperties().Select(y => y.Name).Contains(x.Name))))
                            .Where(x => (x.PropertyType.Name == "ContentArea" || x.PropertyType.Name == "ContentReference"));
                        foreach (var property in props)
                        {
                            // Writable culture-specific reference and area properties get the
                            // source language value, because the translation carries no values for
                            // them.
                            if (property.CanWrite && Attribute.GetCustomAttributes(property).Contains(new EPiServer.DataAnnotations.CultureSpecificAttribute()))
                            {
                                blockData[property.Name] = sourceBlock[property.Name];
                            }
                        }
                        ((IContent)blockData).Name = block.Name;
                        // SkipValidation lets the save go through even if the block fails
                        // validation, and AccessLevel.NoAccess requires no access rights for the
                        // save.
                        repository.Save((IContent)blockData, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.SkipValidation, EPiServer.Security.AccessLevel.NoAccess);
                    }
                }
                else if (data is System.Xml.XmlNode[])
                {
                    // IList<> properties are parsed from the string by the property itself; like
                    // the plain case, only the first node's Value is used.
                    if (propertyValueType.IsGenericType && propertyValueType.GetGenericTypeDefinition() == typeof(IList<>))
                    {
                        contentData.Property[propertyName].ParseToSelf(((System.Xml.XmlNode[])data)[0].Value);
                    }
                    else
                    {

                        contentData[propertyName] = ((System.Xml.XmlNode[])data)[0].Value;
                    }
                }
                else
                {
                    // Any other value, such as a string, is assigned directly.
                    contentData[propertyName] = data;
                }
            }
        }

        /// <summary>
        /// Reads a property in export form: XHTML becomes its raw markup, link collections become
        /// Link arrays, areas and references become null, and generic values become their raw
        /// value.
        /// </summary>
        public static object GetPropertyValue(this ContentData contentData, string propertyName, LanguageSelector sourceLanguage)
        {
            var propertyData = contentData.Property[propertyName];

			// Missing properties and empty values skip the type conversions below.
			if (propertyData == null || propertyData.Value == null)
			{
				return contentData.GetPropertyValue(propertyName);
			}

			var xhtmlProperty = propertyData as PropertyXhtmlString;
            if (xhtmlProperty != null)
            {
                return xhtmlProperty.ToRawProperty().Value;
            }

            var propertyValue = propertyData.Value;
            // Exact type checks: subclasses of these types fall through to the later branches.
            if (propertyValue.GetType() == typeof(LinkItemCollection))
            {
                LinkItemCollection items = (LinkItemCollection)propertyValue;
                List<Link> links = new List<Link>();
                foreach (LinkItem item in items)
                {
                    Link link = new Link();
                    // Href and Target are marked not to translate, so only link text and title go
                    // to translators.
                    link.Href = new Href() { Value = item.Href, Translate = false };
                    link.Target = new Target() { Value = item.Target, Translate = false };
                    link.Text = item.Text;
                    link.Title = item.Title;
                    links.Add(link);
                }                  
                return links.ToArray();
            }
            else if (propertyValue.GetType() == typeof(ContentArea) || propertyValue.GetType() == typeof(ContentReference))
            {
                // Areas and references are left out of the property values; GetReferencedContent
                // gathers the blocks behind them.
                return null;
            }
            else if (propertyValue.GetType().IsGenericType)
            {
                // Generic values such as lists export their raw string form, which
                // SetPropertyValue reads back with ParseToSelf.
                return propertyData.ToRawProperty().Value;
            }

			return contentData.GetPropertyValue(propertyName);
        }

		/// <summary>
		/// For IContent that is not ContentData, returns the PropertyData object itself rather than
		/// its value.
		/// </summary>
		private static object GetPropertyValue(this IContent content, string propertyName)
		{
			var contentData = content as ContentData;
			return contentData == null
					 ? content.Property[propertyName] 
					 : contentData.GetPropertyValue(propertyName);
		}

        /// <summary>
        /// Returns only references that are not already in blocksToBeTranslated. The caller's list
        /// is copied and never changed.
        /// </summary>
        public static List<ContentReference> GetReferencedContent(this ContentData contentData, string propertyName, LanguageSelector sourceLanguage, List<ContentReference> blocksToBeTranslated)
        {
            List<ContentReference> referencedContentInData = new List<ContentReference>();
            var p = contentData.Property[propertyName];
            if (p == null)
            {
                return referencedContentInData;
            }
            var propertyValue = p.Value;
            if (propertyValue == null)
            {
                return referencedContentInData;
            }
            // Only an exact ContentArea or ContentReference value can refer to blocks.
            if (propertyValue.GetType() != typeof(ContentArea) && propertyValue.GetType() != typeof(ContentReference))
            {
                return referencedContentInData;
            }
            if (propertyValue.GetType() == typeof(ContentArea))
            {
                ((ContentArea)propertyValue).Items.ForEach(x => { referencedContentInData.Add(x.ContentLink); });
            }
            else if (propertyValue.GetType() == typeof(ContentReference))
            {
                referencedContentInData.Add((ContentReference)propertyValue);
            }

            List<ContentReference> localRefsToBeTranslated = new List<ContentReference>();
            List<ContentReference> localBlocksToBeTranslated = new List<ContentReference>();
            localBlocksToBeTranslated.AddRange(blocksToBeTranslated);
            foreach (ContentReference refInData in referencedContentInData)
            {
                if (!(blocksToBeTranslated).Contains(refInData))
                {

                    BlockData c;
                    var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
                    // Only blocks load here; pages or missing items leave c null and are skipped.
                    repository.TryGet(refInData, sourceLanguage, out c);
                    if (c != null)
                    {
                        localRefsToBeTranslated.Add(refInData);
                        localBlocksToBeTranslated.Add(refInData);
                        // Recursing with the growing local list stops cycles. If block 5
                        // references 7 and 7 references 5, a call that starts from an empty list
                        // returns [5,7].
                        foreach (var property in c.Property)
                        {
                            // Nested references are added to the result and to the seen list.
                            var nestedRefs = GetReferencedContent(c, property.Name, sourceLanguage, localBlocksToBeTranslated);
                            localRefsToBeTranslated.AddRange(nestedRefs);
                            localBlocksToBeTranslated.AddRange(nestedRefs);
                        }
                    }
                }
            }
            // Blocks that the source language cannot load are not in the result.
            return localRefsToBeTranslated;
        }



    }
}
