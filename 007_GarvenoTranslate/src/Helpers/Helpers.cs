/*
 * Turns the writable, translatable properties of an EPiServer content item into a flat list of
 * PagePropertiesProperty records for the translation XML. It goes one level down into properties
 * that hold block data. GetPropertiesList reflects over the content type and resolves any
 * BackingType attribute to a string backing type. It then either expands a block property through
 * GetBlockDataPropertyProperties or maps the type name through GetPropertyType to decide whether
 * the value is emitted and with what label. Separate helpers supply a log4net logger and read
 * project messages from the ClayTablet service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.Core.Internal;
using ClayTablet;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using System.IO;
using log4net.Config;
using Garveno.Translate.Extensions;
using Garveno.Translate.Xml;

namespace Garveno.Translate.Helpers
{
	internal static class ConnectorHelper
	{
		/// <summary>
		/// Matches on the simple type Name, so the namespace is ignored. System.String becomes
		/// "text", the other listed names keep their own label, and anything else yields null,
		/// which callers treat as not translatable.
		/// </summary>
		public static string GetPropertyType(Type type)
		{
			var ret = "";

			switch (type.Name)
			{
				case "PropertyLongString":
					ret = "PropertyLongString";
					break;
				case "PropertyString":
					ret = "PropertyString";
					break;
				case "String":
					ret = "text";
					break;
				case "XhtmlString":
					ret = "XhtmlString";
					break;
				case "html":
					ret = "html";
					break;
				case "ContentArea":
					ret = "ContentArea";
					break;
				case "ContentReference":
					ret = "ContentReference";
					break;
				case "LinkItemCollection":
					ret = "LinkItemCollection";
					break;
				default: ret = null;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Returns true only for the listed simple names; for example, typeof(int) has Name "Int32"
		/// and passes, while typeof(string) returns false.
		/// </summary>
		public static bool PropertyTypeValueShouldBeCopied(Type type)
		{
			bool ret = false;

			switch (type.Name)
			{
				case "ContentReference":
				case "ContentArea":
				case "Boolean":
				case "Int32":
				case "Double":
				case "Url":
				case "DateTime":
					ret = true;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Returns null rather than an empty list when no non-block candidate was found in the
		/// item's property collection. An empty list means candidates were found but every one was
		/// filtered out.
		/// </summary>
		public static List<PagePropertiesProperty> GetPropertiesList(IContent page, LanguageSelector langID, List<ContentReference> blocksToBeTranslated)
		{
			bool notEmpty = false;

			// Keeps only members whose name does not also exist on PageData. The comparison is by
			// name alone, so a custom property that reuses a PageData name is dropped as well.
			var pageProperties = page.GetType().GetProperties().Where(x => !typeof(PageData).GetProperties().Select(y => y.Name).Contains(x.Name));

			var propertiesList = new List<PagePropertiesProperty>();

			foreach (var property in pageProperties)
			{
				var shouldTryToImplementCorrectBackingType = false;
				var backingType = property.PropertyType;
				// A BackingType attribute overrides the declared type for the type label. Backing
				// types that do not resolve to a string type skip the property entirely.
				var metadataBackingTypeAttribute = property.GetCustomAttributes().FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
				if (metadataBackingTypeAttribute != null)
				{
					shouldTryToImplementCorrectBackingType = true;
					backingType = ResolveBackingType(metadataBackingTypeAttribute.BackingType);
					if (backingType == null)
						continue;
				}

				// Block-typed properties are expanded into their own fields instead of being
				// emitted as one value.
				if (typeof(BlockData).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(BlockData)))
				{
					propertiesList.AddRange(GetBlockDataPropertyProperties(page, property, langID, blocksToBeTranslated));
				}
				else
				{
					// Writable properties qualify when they carry a CultureSpecific attribute
					// equal to a default instance, or when the declared type is ContentReference
					// or ContentArea, which are included even without the attribute.
					if (property.CanWrite && (property.GetCustomAttributes().Contains(new CultureSpecificAttribute()) || property.PropertyType.Name == "ContentReference" || property.PropertyType.Name == "ContentArea"))
					{
						if (page.Property[property.Name] != null)
						{
							notEmpty = true;
							var propType = GetPropertyType(backingType);
							if (!propType.IsNullOrEmpty())
							{
								var translatedProperty = new PagePropertiesProperty();
								translatedProperty.Id = property.Name;
								translatedProperty.Translate = true;
								translatedProperty.Type = propType;
								// With a BackingType attribute, the stored string form comes from
								// GetCustomValue; otherwise the GetPropertyValue extension
								// receives the language and the block list.
								translatedProperty.Data = shouldTryToImplementCorrectBackingType ? GetCustomValue(page, property, propType) : page.GetPropertyValue(property.Name, langID, blocksToBeTranslated);

								// Properties whose value resolves to null are left out of the
								// list.
								if (translatedProperty.Data != null)
								{
									propertiesList.Add(translatedProperty);
								}
							}
						}
					}
				}
			}

			if (!notEmpty)
				return null;

			return propertiesList;
		}

		/// <summary>
		/// Yields one entry per writable, culture-specific, supported field of the block held in
		/// the property, with Id built as "Property.Field", e.g. "Teaser.Heading". Returns an empty
		/// list when the property is missing, null or not block data.
		/// </summary>
		private static IEnumerable<PagePropertiesProperty> GetBlockDataPropertyProperties(IContent page, PropertyInfo property, LanguageSelector langID, List<ContentReference> blocksToBeTranslated)
		{
			var blockDataPropertyProperties = new List<PagePropertiesProperty>();

			var propertyData = page.Property[property.Name];
			if (propertyData == null || propertyData.Value == null)
				return blockDataPropertyProperties;

			var bd = propertyData.Value as BlockData;
			if (bd == null)
				return blockDataPropertyProperties;

			var blockDataProperties = bd.GetType().GetProperties().Where(x => !typeof(PageData).GetProperties().Select(y => y.Name).Contains(x.Name));

			foreach (var blockProperty in blockDataProperties)
			{
				var shouldTryToImplementCorrectBackingType = false;
				var backingType = blockProperty.PropertyType;
				var metadataBackingTypeAttribute = blockProperty.GetCustomAttributes().FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
				if (metadataBackingTypeAttribute != null)
				{
					shouldTryToImplementCorrectBackingType = true;
					backingType = ResolveBackingType(metadataBackingTypeAttribute.BackingType);
					if (backingType == null)
						continue;
				}

				var bdPropType = GetPropertyType(backingType);
				// Unlike page-level properties, block fields need the CultureSpecific attribute
				// even when they are ContentReference or ContentArea.
				if (!string.IsNullOrEmpty(bdPropType) && blockProperty.CanWrite && blockProperty.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
				{
					var translateProperty = new PagePropertiesProperty();
					translateProperty.Id = property.Name + "." + blockProperty.Name;
					translateProperty.Translate = true;
					translateProperty.Type = bdPropType;
					// The stored string form is read from the block's own property collection.
					translateProperty.Data = shouldTryToImplementCorrectBackingType ? (string)bd.Property[blockProperty.Name].SaveData(bd.Property) : bd.GetPropertyValue(blockProperty.Name);
					
					if (translateProperty.Data != null)
					{
						blockDataPropertyProperties.Add(translateProperty);
					}
				}
			}

			return blockDataPropertyProperties;
		}

		/// <summary>
		/// Reads the serialized string via SaveData for the two string backing labels; any other
		/// label yields null, which makes the caller drop the property.
		/// </summary>
		private static string GetCustomValue(IContent page, PropertyInfo property, string propertyType)
		{
			switch (propertyType)
			{
				case "PropertyLongString":
					return (string)page.Property[property.Name].SaveData(page.Property);
				case "PropertyString":
					return (string)page.Property[property.Name].SaveData(page.Property);
				default:
					return null;
			}
		}

		/// <summary>
		/// Collapses any subtype of PropertyLongString or PropertyString to that base type so
		/// GetPropertyType can match it by name. PropertyLongString is tested first, so a type
		/// assignable to both resolves to it, and null means unsupported.
		/// </summary>
		private static Type ResolveBackingType(Type backingType)
		{
			if (typeof(PropertyLongString).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(PropertyLongString)))
				return typeof(PropertyLongString);

			if (typeof(PropertyString).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(PropertyString)))
				return typeof(PropertyString);

			return null;
		}
	}

	internal static class LogHelper
	{
		/// <summary>
		/// Configures log4net from the application config on every call before returning the
		/// "Garveno" logger.
		/// </summary>
		public static IMyLogger GetLogger()
		{
			XmlConfigurator.Configure();
			var loggerContainer = log4net.LogManager.GetLogger("Garveno");
			return new Log4NetLogger(loggerContainer);
		}
	}

	internal static class ClayTabletHelper
	{
		private static string _tempPath;

		/// <summary>
		/// Builds the folder path under the system temp directory on first access, creates the
		/// folder if absent, and caches the path for later calls.
		/// </summary>
		private static string TempPath
		{
			get
			{
				if (!string.IsNullOrEmpty(_tempPath)) return _tempPath;

				_tempPath = Path.Combine(Path.GetTempPath(), "ClayTabletStoredMessages");

				if (!Directory.Exists(_tempPath))
				{
					Directory.CreateDirectory(_tempPath);
				}

				return _tempPath;
			}
		}

		public static System.Collections.Generic.List<ClayTablet.Model.ProjectMessageModel> ReadAllMessages(Workspace workspace)
		{
			return ReadFromClayTablet(workspace);
		}

		/// <summary>
		/// Opens a new service connection from the workspace's source and target XML on every call
		/// and returns the project messages it reads.
		/// </summary>
		private static System.Collections.Generic.List<ClayTablet.Model.ProjectMessageModel> ReadFromClayTablet(Workspace workspace)
		{
			var claytabletService = new ClayTablet.ClayTabletService(LogHelper.GetLogger());
			claytabletService.Connect(workspace.SourceXML, workspace.TargetXML, true);
			return claytabletService.ReadProjectMessages();
		}
	}
}
