// Stand-in for the EPiServer CMS host (not the real product): the property model of EPiServer.Core.
// A content item's Property collection is built by reflection over its content type's CLR
// properties, and each PropertyData reads and writes the CLR property it stands for.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EPiServer.Core.PropertySettings;
using EPiServer.DataAnnotations;
using EPiServer.PlugIn;
using EPiServer.SpecializedProperties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EPiServer.Core
{
    public abstract class PropertyData
    {
        private object _value;
        internal object Owner;
        internal PropertyInfo ClrProperty;

        public string Name { get; set; }

        /// <summary>True for the properties of a content type, false for built-in metadata.</summary>
        public bool IsPropertyData { get; set; } = true;

        /// <summary>Set from [CultureSpecific] on the content type's property.</summary>
        public bool IsLanguageSpecific { get; set; }

        public PropertySettingsContainer SettingsContainer { get; set; }

        public virtual object Value
        {
            // The value is kept in the owning item's CLR property and reached through reflection
            // in this stub; in EPiServer it is the other way round, since the PropertyData holds
            // the value and the content type's virtual properties read and write it through the
            // Property collection.
            get { return ClrProperty != null ? ClrProperty.GetValue(Owner) : _value; }
            set
            {
                if (ClrProperty != null)
                    ClrProperty.SetValue(Owner, ConvertTo(value, ClrProperty.PropertyType));
                else
                    _value = value;
            }
        }

        public virtual Type PropertyValueType
        {
            get { return ClrProperty?.PropertyType ?? typeof(object); }
        }

        public virtual bool IsNull
        {
            get { return Value == null; }
        }

        public virtual void ParseToSelf(string value)
        {
            Value = value;
        }

        internal PropertyData CreateWritableClone()
        {
            return (PropertyData)MemberwiseClone();
        }

        public virtual PropertyData ParseToObject(string value)
        {
            var parsed = (PropertyData)Activator.CreateInstance(GetType());
            parsed.Name = Name;
            parsed.ParseToSelf(value);
            return parsed;
        }

        /// <summary>The stored (text) form of the value.</summary>
        public virtual object SaveData(PropertyDataCollection properties)
        {
            return Value is string || Value == null ? Value : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        public virtual RawProperty ToRawProperty()
        {
            return new RawProperty { Name = Name, Type = GetType().Name, Value = SaveData(null) as string };
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string text)
            {
                if (target == typeof(XhtmlString))
                    return new XhtmlString(text);
                if (typeof(ContentReference).IsAssignableFrom(target))
                    return string.IsNullOrEmpty(text) ? null : new ContentReference(text);
                if (string.IsNullOrEmpty(text) && type != target)
                    return null;
                if (target.IsEnum)
                    return Enum.Parse(target, text);
                if (target == typeof(Guid))
                    return Guid.Parse(text);
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    public class RawProperty
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class PropertyLongString : PropertyData
    {
        public override Type PropertyValueType
        {
            get { return ClrProperty?.PropertyType ?? typeof(string); }
        }
    }

    public class PropertyString : PropertyData
    {
    }

    public class PropertyNumber : PropertyData
    {
    }

    public class PropertyFloatNumber : PropertyData
    {
    }

    public class PropertyBoolean : PropertyData
    {
    }

    public class PropertyDate : PropertyData
    {
    }

    public class PropertyContentReference : PropertyData
    {
    }

    public class PropertyContentArea : PropertyData
    {
        public override object SaveData(PropertyDataCollection properties)
        {
            var area = Value as ContentArea;
            return area == null ? null : string.Join(",", area.Items.Select(i => i.ContentLink.ToString()));
        }
    }

    /// <summary>
    /// A list value, stored as a JSON array; ParseItem turns each array element (its JSON text,
    /// or the plain text of a string element) into an item.
    /// </summary>
    public class PropertyList<T> : PropertyData
    {
        public override void ParseToSelf(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Value = null;
                return;
            }
            var items = new List<T>();
            foreach (var token in JArray.Parse(value))
                items.Add(ParseItem(token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None)));
            Value = items;
        }

        protected virtual T ParseItem(string value)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)value;
            if (typeof(ContentReference).IsAssignableFrom(typeof(T)))
                return (T)(object)new ContentReference(value);
            return JsonConvert.DeserializeObject<T>(value);
        }

        public override object SaveData(PropertyDataCollection properties)
        {
            var list = Value as IEnumerable<T>;
            if (list == null)
                return null;
            return new JArray(list.Select(i => i is string || i is ContentReference ? new JValue(i.ToString()) : JToken.FromObject(i))).ToString(Formatting.None);
        }
    }

    /// <summary>
    /// The properties of one content item: the content type's public virtual read/write CLR
    /// properties not marked [Ignore], and for pages the metadata property PageName.
    /// </summary>
    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _contentProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();
        private static readonly ConcurrentDictionary<Type, Type> _propertyTypes = new ConcurrentDictionary<Type, Type>();
        private readonly List<PropertyData> _items = new List<PropertyData>();

        public int Count => _items.Count;

        public PropertyData this[string name]
        {
            get { return _items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Add(PropertyData property)
        {
            _items.Add(property);
        }

        public void Add(string name, PropertyData property)
        {
            property.Name = name;
            _items.Add(property);
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public IEnumerator<PropertyData> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static PropertyInfo[] ContentProperties(Type contentType)
        {
            return _contentProperties.GetOrAdd(contentType, type => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetGetMethod().IsVirtual
                    && p.DeclaringType.Namespace != typeof(ContentData).Namespace && !p.IsDefined(typeof(IgnoreAttribute), true))
                .ToArray());
        }

        internal static PropertyDataCollection For(ContentData content)
        {
            var collection = new PropertyDataCollection();
            if (content is PageData)
                collection.Add(new PropertyString { Name = "PageName", IsPropertyData = false, Owner = content, ClrProperty = typeof(PageData).GetProperty("Name") });
            foreach (var info in ContentProperties(content.GetType()))
            {
                var property = (PropertyData)Activator.CreateInstance(PropertyTypeFor(info));
                property.Name = info.Name;
                property.Owner = content;
                property.ClrProperty = info;
                property.IsLanguageSpecific = info.IsDefined(typeof(CultureSpecificAttribute), true);
                collection.Add(property);
            }
            return collection;
        }

        private static Type PropertyTypeFor(PropertyInfo info)
        {
            var backingType = info.GetCustomAttribute<BackingTypeAttribute>(true);
            if (backingType != null)
                return backingType.BackingType;
            return _propertyTypes.GetOrAdd(info.PropertyType, type =>
            {
                if (type == typeof(string)) return typeof(PropertyLongString);
                if (type == typeof(XhtmlString)) return typeof(PropertyXhtmlString);
                if (type == typeof(ContentArea)) return typeof(PropertyContentArea);
                if (typeof(ContentReference).IsAssignableFrom(type)) return typeof(PropertyContentReference);
                if (type == typeof(LinkItemCollection)) return typeof(PropertyLinkCollection);
                if (typeof(BlockData).IsAssignableFrom(type)) return typeof(PropertyBlock<>).MakeGenericType(type);
                var underlying = Nullable.GetUnderlyingType(type) ?? type;
                if (underlying == typeof(int)) return typeof(PropertyNumber);
                if (underlying == typeof(double)) return typeof(PropertyFloatNumber);
                if (underlying == typeof(bool)) return typeof(PropertyBoolean);
                if (underlying == typeof(DateTime)) return typeof(PropertyDate);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    // A list type registered by the add-on ([PropertyDefinitionTypePlugIn]) wins
                    // over the plain list.
                    var listType = typeof(PropertyList<>).MakeGenericType(type.GetGenericArguments());
                    return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes)
                        .FirstOrDefault(t => listType.IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(PropertyDefinitionTypePlugInAttribute), false))
                        ?? listType;
                }
                return typeof(PropertyLongString);
            });
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace EPiServer.Core.PropertySettings
{
    public class PropertySettingsContainer
    {
        public Dictionary<string, PropertySettingsWrapper> Settings { get; } = new Dictionary<string, PropertySettingsWrapper>();
    }

    public class PropertySettingsWrapper
    {
        public IPropertySettings PropertySettings { get; set; }
    }

    public interface IPropertySettings
    {
        IPropertySettings GetDefaultValues();
    }

    public abstract class PropertySettingsBase : IPropertySettings
    {
        public abstract IPropertySettings GetDefaultValues();
    }

    /// <summary>The host's store of property settings; it holds none here.</summary>
    public class PropertySettingsResolver
    {
    }
}
