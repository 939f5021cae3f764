// Replacement for Xstream.Core.XStream (not served here): writes an object's fields as XML and reads them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Xstream.Core
{
    public class XStream
    {
        private readonly Dictionary<string, Type> aliases = new Dictionary<string, Type>();

        public void Alias(string name, Type type) { aliases[name] = type; }

        public string ToXml(object value) { return Write(NameOf(value.GetType()), value, null).ToString(); }

        public object FromXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            return Read(root, TypeOf(root.Name.LocalName));
        }

        private string NameOf(Type type)
        {
            foreach (var alias in aliases) if (alias.Value == type) return alias.Key;
            return type.FullName.Replace('`', '-').Replace('[', '_').Replace(']', '_').Replace(',', '_').Replace(' ', '_').Replace('=', '_');
        }

        private Type TypeOf(string name)
        {
            if (aliases.TryGetValue(name, out Type type)) return type;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                   ?? throw new ArgumentException("Unknown type " + name);
        }

        private static bool IsPlain(Type type) { return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal); }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) yield return f;
        }

        private XElement Write(string name, object value, Type declared)
        {
            XElement e = new XElement(name);
            Type type = value.GetType();
            if (declared != null && type != declared && !IsPlain(type)) e.SetAttributeValue("class", NameOf(type));
            if (value is DateTime date) e.Value = date.ToString("o", CultureInfo.InvariantCulture);
            else if (IsPlain(type)) e.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (value is IDictionary map)
                foreach (DictionaryEntry entry in map)
                    e.Add(new XElement("entry", Write("key", entry.Key, typeof(object)), entry.Value == null ? null : Write("value", entry.Value, typeof(object))));
            else if (value is IList list)
                foreach (object item in list) e.Add(item == null ? new XElement("null") : Write(NameOf(item.GetType()), item, null));
            else
                foreach (FieldInfo f in Fields(type))
                {
                    object v = f.GetValue(value);
                    if (v != null) e.Add(Write(f.Name, v, f.FieldType));
                }
            return e;
        }

        private object Read(XElement e, Type type)
        {
            string cls = (string)e.Attribute("class");
            if (cls != null) type = TypeOf(cls);
            if (type == typeof(DateTime)) return DateTime.Parse(e.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum) return Enum.Parse(type, e.Value);
            if (IsPlain(type)) return Convert.ChangeType(e.Value, type, CultureInfo.InvariantCulture);
            object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
            if (result is IDictionary map)
                foreach (XElement entry in e.Elements("entry"))
                {
                    XElement v = entry.Element("value");
                    map[Read(entry.Element("key"), typeof(object))] = v == null ? null : Read(v, typeof(object));
                }
            else if (result is IList list)
                foreach (XElement item in e.Elements()) list.Add(item.Name == "null" ? null : Read(item, TypeOf(item.Name.LocalName)));
            else
                foreach (FieldInfo f in Fields(type))
                {
                    XElement v = e.Element(f.Name);
                    if (v != null) f.SetValue(result, Read(v, f.FieldType));
                }
            return result;
        }
    }
}
