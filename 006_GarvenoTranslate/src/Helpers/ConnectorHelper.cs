/*
 * Builds the list of translatable properties for a page or other content as XML model objects
 * ready for export. GetPropertiesList reflects over the content type, skips members that PageData
 * declares, and keeps writable, culture-specific properties whose type GetPropertyType maps to an
 * export name. Properties typed as blocks are flattened through GetBlockDataPropertyProperties.
 * Properties with a BackingType attribute are treated as long or short strings and exported in
 * their SaveData form. Content area and reference values are not exported, but they add their
 * blocks to the caller's blocksToBeTranslated list through the GetPropertyValue extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.Core.Internal;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.SpecializedProperties;
using Garveno.Translate.Extensions;
using Garveno.Translate.Xml;

namespace Garveno.Translate.Helpers
{
    internal static class ConnectorHelper
    {
        /// <summary>
        /// Maps a type name to the Type attribute used in the XML, matching on Name only so the
        /// namespace is ignored; String becomes text, and any unlisted name gives null, which
        /// callers treat as not exportable.
        /// </summary>
        public static string GetPropertyType(Type type)
        {
            string propertyTypeResult = "";

            switch (type.Name)
            {
                case "PropertyLongString":
                    propertyTypeResult = "PropertyLongString";
                    break;
                case "PropertyString":
                    propertyTypeResult = "PropertyString";
                    break;
                case "String":
                    propertyTypeResult = "text";
                    break;
                case "XhtmlString":
                    propertyTypeResult = "XhtmlString";
                    break;
                case "html":
                    propertyTypeResult = "html";
                    break;
                case "ContentArea":
                    propertyTypeResult = "ContentArea";
                    break;
                case "ContentReference":
                    propertyTypeResult = "ContentReference";
                    break;
                case "LinkItemCollection":
                    propertyTypeResult = "LinkItemCollection";
                    break;
                default:
                    propertyTypeResult = null;
                    break;
            }

            return propertyTypeResult;
        }

        /// <summary>
        /// Gives true for the listed type names (references, content areas, Boolean, Int32, Double,
        /// Url and DateTime) and false for all others.
        /// </summary>
        public static bool PropertyTypeValueShouldBeCopied(Type type)
        {
            bool result = false;

            switch (type.Name)
            {
                case "ContentReference":
                    result = true;
                    break;
                case "ContentArea":
                    result = true;
                    break;
                case "Boolean":
                    result = true;
                    break;
                case "Int32":
                    result = true;
                    break;
                case "Double":
                    result = true;
                    break;
                case "Url":
                    result = true;
                    break;
                case "DateTime":
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, when no property passes the writable, culture-specific
        /// and present checks, so content with nothing to translate is told apart from content
        /// whose values were all empty.
        /// </summary>
        public static List<PagePropertiesProperty> GetPropertiesList(IContent page, LanguageSelector langID, List<ContentReference> blocksToBeTranslated)
        {
            bool pageHasTranslatedProperties = false;
            // Properties declared on PageData are excluded by name, leaving those added by the
            // content type.
            var pageProperties = page.GetType().GetProperties().Where(x => !(typeof(PageData).GetProperties().Select(y => y.Name)).Contains(x.Name));
            var result = new List<PagePropertiesProperty>();

            foreach (var property in pageProperties)
            {
                var ctype = property.PropertyType;
                // A backing type replaces the declared type for the checks below, and a backing
                // type that cannot be resolved drops the property.
                var backingTypeAttribute = property.GetCustomAttributes().FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
                var customTranslation = false;
                if (backingTypeAttribute != null)
                {
                    customTranslation = true;
                    ctype = ResolveBackingType(backingTypeAttribute.BackingType);
                    if (ctype == null)
                    {
                        continue;
                    }
                }

                // Block-typed properties are expanded into their inner properties and skip the
                // checks below.
                if (typeof(BlockData).IsAssignableFrom(ctype) || ctype.IsSubclassOf(typeof(BlockData)))
                {
                    result.AddRange(GetBlockDataPropertyProperties(page, property, langID, blocksToBeTranslated));
                    continue;
                }

                if (!property.CanWrite)
                    continue;

                // Content areas and references pass even when not culture-specific, so the blocks
                // they reference get collected; their Data comes back null and they are not added.
                if (!property.GetCustomAttributes().Contains(new CultureSpecificAttribute()) && property.PropertyType.Name != "ContentReference" && property.PropertyType.Name != "ContentArea")
                    continue;

                if (page.Property[property.Name] == null)
                    continue;

                // The flag is set before the type check, so a present property of an unsupported
                // type still makes the result a list instead of null.
                pageHasTranslatedProperties = true;

                var dataType = GetPropertyType(ctype);
                if (dataType.IsNullOrEmpty())
                    continue;

                var propertyValue = new PagePropertiesProperty();
                propertyValue.Id = property.Name;
                propertyValue.Translate = true;
                propertyValue.Type = dataType;
                // Custom values use the serialized SaveData text; others go through the
                // GetPropertyValue extension, which may add to blocksToBeTranslated.
                propertyValue.Data = customTranslation ? GetCustomValue(page, property, dataType) : page.GetPropertyValue(property.Name, langID, blocksToBeTranslated);
                // Null data, as for content areas, references and empty values, is left out.
                if (propertyValue.Data != null)
                {
                    result.Add(propertyValue);
                }
            }

            if (!pageHasTranslatedProperties)
                return null;

            return result;
        }

        /// <summary>
        /// Flattens a block property into entries whose Id joins the page property name and the
        /// inner name with a dot, e.g. Teaser and Heading give Teaser.Heading.
        /// </summary>
        private static IEnumerable<PagePropertiesProperty> GetBlockDataPropertyProperties(IContent page, PropertyInfo property, LanguageSelector langID, List<ContentReference> blocksToBeTranslated)
        {
            var result = new List<PagePropertiesProperty>();
            var pageProperty = page.Property[property.Name];

            // An unset value, or a value that is not a block, yields an empty list.
            if (pageProperty == null || pageProperty.Value == null)
            {
                return result;
            }

            var block = pageProperty.Value as BlockData;

            if (block == null)
            {
                return result;
            }

            // Inner properties are filtered by PageData's member names, as for pages.
            var properties = block.GetType().GetProperties().Where(x => !(typeof(PageData).GetProperties().Select(y => y.Name)).Contains(x.Name));
            foreach (var blockDataProperty in properties)
            {
                var ctype = blockDataProperty.PropertyType;
                var backingTypeAttribute = blockDataProperty.GetCustomAttributes().FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
                var customTranslation = false;
                if (backingTypeAttribute != null)
                {
                    customTranslation = true;
                    ctype = ResolveBackingType(backingTypeAttribute.BackingType);
                    if (ctype == null)
                    {
                        continue;
                    }
                }

                var dataType = GetPropertyType(ctype);
                if (!String.IsNullOrEmpty(dataType))
                {
                    // Unlike top-level properties, block properties must be culture-specific
                    // whatever their type.
                    if (blockDataProperty.CanWrite && blockDataProperty.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                    {
                        var propertyValue = new PagePropertiesProperty();
                        propertyValue.Id = property.Name + "." + blockDataProperty.Name;
                        propertyValue.Translate = true;
                        propertyValue.Type = dataType;
                        // Custom values are read from the block's property collection by the inner
                        // property name.
                        propertyValue.Data = customTranslation ? (string)block.Property[blockDataProperty.Name].SaveData(block.Property) : block.GetPropertyValue(blockDataProperty.Name);
                        if (propertyValue.Data != null)
                        {
                            result.Add(propertyValue);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only the two string backing types have a custom form; other types give null, which drops
        /// the property.
        /// </summary>
        private static string GetCustomValue(IContent page, PropertyInfo property, string propertyType)
        {
            switch (propertyType)
            {
                case "PropertyLongString":
                    return (string)page.Property[property.Name].SaveData(page.Property);
                case "PropertyString":
                    return (string)page.Property[property.Name].SaveData(page.Property);
            }

            return null;
        }

        /// <summary>
        /// Maps a backing type to PropertyLongString or PropertyString when it is, or derives from,
        /// one of them; the long string check runs first, and anything else gives null.
        /// </summary>
        private static Type ResolveBackingType(Type backingType)
        {
            if (typeof(PropertyLongString).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(PropertyLongString)))
            {
                return typeof(PropertyLongString);
            }

            if (typeof(PropertyString).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(PropertyString)))
            {
                return typeof(PropertyString);
            }

            return null;
        }
    }
}
