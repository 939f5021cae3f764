/*
 * Collects the properties of a content item that should go out for translation into XML property
 * records. GetPropertiesList reflects over the item's own public properties and resolves a
 * declared BackingType to a string property type. It then maps each type to a label with
 * GetPropertyType, and a label it does not know drops the property. Values come either from the
 * property's saved string form or from the GetPropertyValue extension, which may instead queue
 * referenced blocks into the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Shell.ContentQuery;
using Garveno.Translate.Extensions;
using Garveno.Translate.Xml;

namespace Garveno.Translate.Helpers
{
    internal static class ConnectorHelper
    {
        /// <summary>
        /// Maps a CLR type name to the label written into the export. Most labels repeat the name,
        /// String becomes text, and any unlisted type gives null.
        /// </summary>
        public static string GetPropertyType(Type type)
        {
            var propertyType = "";
            switch (type.Name)
            {
                case "PropertyLongString":
                    propertyType = "PropertyLongString";
                    break;
                case "PropertyString":
                    propertyType = "PropertyString";
                    break;
                case "String":
                    propertyType = "text";
                    break;
                case "XhtmlString":
                    propertyType = "XhtmlString";
                    break;
                case "html":
                    propertyType = "html";
                    break;
                case "ContentArea":
                    propertyType = "ContentArea";
                    break;
                case "ContentReference":
                    propertyType = "ContentReference";
                    break;
                case "LinkItemCollection":
                    propertyType = "LinkItemCollection";
                    break;
                default:
                    propertyType = null;
                    break;
            }
            return propertyType;
        }

        /// <summary>
        /// Returns true for the listed reference, numeric, boolean, Url and DateTime type names and
        /// false for every other name.
        /// </summary>
        public static bool PropertyTypeValueShouldBeCopied(Type type)
        {
            bool copyValue = false;

            switch (type.Name)
            {
                case "ContentReference":
                    copyValue = true;
                    break;
                case "ContentArea":
                    copyValue = true;
                    break;
                case "Boolean":
                    copyValue = true;
                    break;
                case "Int32":
                    copyValue = true;
                    break;
                case "Double":
                    copyValue = true;
                    break;
                case "Url":
                    copyValue = true;
                    break;
                case "DateTime":
                    copyValue = true;
                    break;
            }

            return copyValue;
        }

        public static List<PagePropertiesProperty> GetPropertiesList(ContentData page, LanguageSelector langID, List<ContentReference> blocksToBeTranslated)
        {
            bool isTranslatable = false;

            // Names declared on PageData are excluded, so only the model's own properties are
            // considered.
            IEnumerable<System.Reflection.PropertyInfo> properties =
                page.GetType()
                    .GetProperties()
                    .Where(x => !typeof(PageData).GetProperties().Select(y => y.Name).Contains(x.Name));

            var result = new List<PagePropertiesProperty>();
            foreach (var property in properties)
            {
                bool backingTypeResolved = false;
                var propertyType = property.PropertyType;
                var backingTypeAttribute = property.GetCustomAttributes().FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
                if (backingTypeAttribute != null)
                {
                    backingTypeResolved = true;
                    // A backing type outside the string and long string property families skips
                    // the property entirely.
                    propertyType = ResolveBackingType(backingTypeAttribute.BackingType);
                    if (propertyType == null)
                    {
                        continue;
                    }
                }

                if (property.CanWrite)
                {
                    // This tests the declared type name, not the resolved backing type; reference
                    // and content area properties pass even without CultureSpecific.
                    if (property.GetCustomAttributes().Contains(new CultureSpecificAttribute()) ||
                        property.PropertyType.Name == "ContentReference" || property.PropertyType.Name == "ContentArea")
                    {
                        if (page[property.Name] != null)
                        {
                            // isTranslatable is set for any qualifying non-null value, even if
                            // nothing is added below. For a page whose only such property is a
                            // content area holding two blocks, the result is an empty list and two
                            // references are queued.
                            isTranslatable = true;
                            string myPropertyType = ConnectorHelper.GetPropertyType(propertyType);

                            if (!String.IsNullOrEmpty(myPropertyType))
                            {
                                Xml.PagePropertiesProperty xmlProperty = new PagePropertiesProperty()
                                {
                                    Id = property.Name,
                                    Translate = true,
                                    Type = myPropertyType
                                };

                                // A resolved backing type always yields PropertyString or
                                // PropertyLongString, so GetCustomValue always receives one of its
                                // two labels.
                                xmlProperty.Data = backingTypeResolved
                                    ? GetCustomValue(page, property, myPropertyType)
                                    : page.GetPropertyValue(property.Name, langID, blocksToBeTranslated);
                                
                                // Null data, as returned for content areas and references, leaves
                                // the property out.
                                if (xmlProperty.Data != null)
                                {
                                    result.Add(xmlProperty);
                                }
                            }
                        }
                    }
                }
            }

            // Null means no property qualified at all, which callers can tell apart from an empty
            // list.
            if (!isTranslatable)
            {
                return null;
            }
            else
            {
                return result;
            }
        }

        private static string GetCustomValue(ContentData page, System.Reflection.PropertyInfo property, string propertyType)
        {
            switch (propertyType)
            {
                case "PropertyLongString":
                    // SaveData gives the property's stored form, cast to string.
                    return (string)page.Property[property.Name].SaveData(page.Property);
                case "PropertyString":
                    return (string)page.Property[property.Name].SaveData(page.Property);
                default:
                    return null;
            }
        }

        private static Type ResolveBackingType(Type backingType)
        {
            // Accepts PropertyString or PropertyLongString itself, or any subclass of them.
            if (backingType == typeof(PropertyString))
            {
                return typeof(PropertyString);
            }
            if (backingType == typeof(PropertyLongString) || backingType.IsSubclassOf(typeof(PropertyLongString)))
            {
                return typeof(PropertyLongString);
            }
            if (backingType.IsSubclassOf(typeof(PropertyString)))
            {
                return typeof(PropertyString);
            }

            // Null makes GetPropertiesList skip the property.
            return null;
        }
    }
}
