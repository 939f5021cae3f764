// Stand-in for the EPiServer CMS host (not the real product): EPiServer.DataAnnotations, the
// attributes that describe content types and their properties.
using System;

namespace EPiServer.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentTypeAttribute : Attribute
    {
        public string GUID { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string GroupName { get; set; }
        public int Order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AdministrationSettingsAttribute : Attribute
    {
        public string GroupName { get; set; }
        public int Order { get; set; }
        public bool Visible { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CultureSpecificAttribute : Attribute
    {
    }

    /// <summary>A CLR property of a content type that is not a content property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }

    /// <summary>The PropertyData type that stores the property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class BackingTypeAttribute : Attribute
    {
        public BackingTypeAttribute(Type backingType)
        {
            BackingType = backingType;
        }

        public Type BackingType { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AllowedTypesAttribute : Attribute
    {
        public AllowedTypesAttribute(params Type[] allowedTypes)
        {
            AllowedTypes = allowedTypes;
        }

        public Type[] AllowedTypes { get; }
    }
}
