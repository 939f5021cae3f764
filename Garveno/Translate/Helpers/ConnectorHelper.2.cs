/*
 * Turns a content item into a flat list of PagePropertiesProperty entries for translation export,
 * using reflection over its CLR properties. GetPropertiesList walks each property, recurses into
 * local block properties with a dotted name prefix, and asks GetPropertyType for a type label.
 * Properties with a string backing type are read through GetCustomValue, others through the
 * GetPropertyValue extension. Alongside the returned list it fills the caller's
 * blocksToBeTranslated with referenced content. PropertyTypeValueShouldBeCopied is a separate
 * name-based yes/no test over types.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;
using ClayTablet;
using System.Reflection;
using System;
using EPiServer.DataAnnotations;
using System.Collections;
using Castle.Core.Internal;
using Garveno.Translate.Xml;
using Garveno.Translate.Extensions;

namespace Garveno.Translate.Helpers
{
    internal static class ConnectorHelper
    {
        /// <summary>
        /// Maps a type to the label written into the export's Type field, matching on Type.Name
        /// alone so the namespace is ignored. Only String is renamed (to "text"); listed names map
        /// to themselves and anything else yields null, which makes GetPropertiesList drop the
        /// property.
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
                case "ContentReferenceList":
                    propertyType = "ContentReferenceList";
                    break;
                default:
                    propertyType = null;
                    break;
            }

            // The fallback only fires for a constructed IList<T> itself: IList<string> has Name
            // "IList`1", misses every case and becomes "GenericList", while List<string> stays
            // null because its definition is List<>.
            if (propertyType == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>))
            {
                propertyType = "GenericList";
            }

            return propertyType;
        }

        /// <summary>
        /// Name-based like GetPropertyType, so any type whose simple name matches a case returns
        /// true; unlisted names fall through to false.
        /// </summary>
        public static bool PropertyTypeValueShouldBeCopied(Type type) 
        {
            var result = false;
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
                // Type.Name carries only the generic arity, so the arguments are checked here.
                case "IList`1":
                    // IList<ContentReference> gives true, while IList<string> gives false.
                    result = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>)
                             && type.GetGenericArguments()[0] == typeof(ContentReference);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the translatable properties, or null rather than an empty list when none qualify
        /// or content is null, so callers and the recursive call must check for null. Ids carry the
        /// parentPropertyName prefix, and parentContentId only appears in log messages.
        /// blocksToBeTranslated is appended to in place.
        /// </summary>
        public static List<PagePropertiesProperty> GetPropertiesList(ContentData content, int parentContentId, LanguageSelector langID, List<ContentReference> blocksToBeTranslated, string parentPropertyName = "", bool logPropertyExcludeReason = true) 
        {
            if (content == null)
            {
                return null;
            }

            // Any property whose name also exists on PageData is skipped, even when content is a
            // block, so only members outside PageData's set of names remain.
            var propertiesInfo = content.GetType().GetProperties().Where(x => !typeof(PageData).GetProperties().Select(y => y.Name).Contains(x.Name));
            var log = LogHelper.GetLogger();
            var result = new List<PagePropertiesProperty>();

            foreach (var propertyInfo in propertiesInfo)
            {
                if (propertyInfo.GetCustomAttributes<IgnoreAttribute>().FirstOrDefault() != null)
                {
                    if (logPropertyExcludeReason)
                    {
                        log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}. This is ignore property.");
                    }
                    continue;
                }

                var isBacked = false;
                var type = propertyInfo.PropertyType;

                // A backing type replaces the declared type for labelling; ResolveBackingType
                // knows only the two string property types, so any other backing type excludes the
                // property.
                var backingTypeAttribute = propertyInfo.GetCustomAttributes().FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
                if (backingTypeAttribute != null)
                {
                    isBacked = true;
                    type = ResolveBackingType(backingTypeAttribute.BackingType);
                    if (type == null)
                    {
                        if (logPropertyExcludeReason)
                        {
                            log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}. Unknown property type.");
                        }
                        continue;
                    }
                }

                // Blocks are flattened: a block property Teaser holding a Heading yields the Id
                // "Teaser.Heading", with the same parentContentId, language and block list passed
                // down.
                if (typeof(BlockData).IsAssignableFrom(type) || type.IsSubclassOf(typeof(BlockData)))
                {
                    var list = GetPropertiesList(content[propertyInfo.Name] as ContentData, parentContentId, langID, blocksToBeTranslated, parentPropertyName + propertyInfo.Name + ".", logPropertyExcludeReason);
                    if (list != null && list.Count > 0)
                    {
                        result.AddRange(list);
                    }
                }
                else
                {
                    var isHandled = false;

                    // Candidates must be writable and either carry a CultureSpecificAttribute
                    // equal to a default one (Attribute.Equals compares field values) or have a
                    // declared type named ContentReference or ContentArea; the declared type is
                    // tested here, not the backing type.
                    if (propertyInfo.CanWrite && (propertyInfo.GetCustomAttributes().Contains(new CultureSpecificAttribute())
                                                || (propertyInfo.PropertyType.Name == "ContentReference" || propertyInfo.PropertyType.Name == "ContentArea")))
                    {
                        // Once the property exists it counts as handled, so a null label or null
                        // data below drops it without a log entry.
                        if (content.Property[propertyInfo.Name] != null)
                        {
                            isHandled = true;
                            var contentPropertyType = GetPropertyType(type);
                            if (!contentPropertyType.IsNullOrEmpty())
                            {
                                var propertiesProperty = new PagePropertiesProperty()
                                {
                                    Id = parentPropertyName + propertyInfo.Name,
                                    Translate = true,
                                    Type = contentPropertyType
                                };

                                // Backed properties are read as their saved string data; the rest
                                // go through the GetPropertyValue extension with langID.
                                propertiesProperty.Data = isBacked
                                                            ? GetCustomValue(content, propertyInfo, contentPropertyType)
                                                            : content.GetPropertyValue(propertyInfo.Name, langID);

                                if (propertiesProperty.Data != null)
                                {
                                    result.Add(propertiesProperty);
                                }
                            }
                        }
                    }

                    if (!isHandled)
                    {
                        // Reasons are tested in a fixed order and only the first match is logged,
                        // so a property failing several checks reports just one.
                        if (!propertyInfo.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                        {
                            if (logPropertyExcludeReason)
                            {
                                log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}. Not culture specific.");
                            }
                        }
                        else if (!propertyInfo.CanWrite)
                        {
                            if (logPropertyExcludeReason)
                            {
                                log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}. Not writable.");
                            }
                        }
                        else if (!(propertyInfo.PropertyType.Name == "ContentReference" || propertyInfo.PropertyType.Name == "ContentArea"))
                        {
                            if (logPropertyExcludeReason)
                            {
                                log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}. Not ContentReference nor ContentArea.");
                            }
                        }
                        else if (content.Property[propertyInfo.Name] == null)
                        {
                            if (logPropertyExcludeReason)
                            {
                                log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}. Empty property - no text to translate.");
                            }
                        }
                        else
                        {
                            if (logPropertyExcludeReason)
                            {
                                log.LogDebug($"Excluding property {parentPropertyName + propertyInfo.Name} on content {parentContentId}.");
                            }
                        }
                    }

                    // Runs for every non-block property not skipped earlier, whether exported or
                    // not, so referenced content is collected even from excluded properties; the
                    // accumulated list is handed to the extension with the property name.
                    blocksToBeTranslated.AddRange(content.GetReferencedContent(propertyInfo.Name, langID, blocksToBeTranslated));
                }

            }
            return result.Count <= 0 ? null : result;
        }

        /// <summary>
        /// Casts the property's SaveData result to string; any label other than the two string ones
        /// returns null, and the caller then leaves the property out.
        /// </summary>
        private static string GetCustomValue(ContentData page, PropertyInfo property, string propertyType)
        {
            switch (propertyType)
            {
                case "PropertyLongString":
                    var stringBuilder = (string)page.Property[property.Name].SaveData(page.Property);
                    return stringBuilder;

                case "PropertyString":
                    var s = (string)page.Property[property.Name].SaveData(page.Property);
                    return s;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Checks are ordered, so a type assignable to PropertyLongString resolves to it before the
        /// PropertyString test; null tells GetPropertiesList to exclude the property.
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
