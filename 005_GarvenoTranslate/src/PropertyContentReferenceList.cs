/*
 * Stores a list of content references as one pipe-separated long string. References parses that
 * string lazily on first read and caches the result behind _loaded. Assigning a list through Value
 * replaces the cache, and assigning a string resets it so the next read parses again. SaveData
 * rebuilds the string from References, so both paths persist the same form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;
using EPiServer.PlugIn;

namespace Garveno.Translate
{
    [PropertyDefinitionTypePlugIn(DisplayName = "String List", Description = "A property for list of strings")]
    public class PropertyContentReferenceList : PropertyLongString
    {
        private List<ContentReference> _references;
        /// <summary>
        /// Stays false until References has been built from LongString or assigned directly.
        /// </summary>
        private bool _loaded;

        protected char Separator = '|';

        public List<ContentReference> References
        {
            get
            {
                if (!_loaded)
                {
                    FromString(LongString);
                    _loaded = true;
                }
                return _references;
            }
        }

        private void FromString(string value)
        {
            _references = new List<ContentReference>();
            // Null is treated as empty and empty segments are dropped, so "12||34|" yields two
            // references, 12 and 34, and null yields an empty list.
            foreach (var s in (value ?? string.Empty).Split(new[] {Separator}, StringSplitOptions.RemoveEmptyEntries))
            {
                _references.Add(new ContentReference(s));
            }
        }

        public override Type PropertyValueType
        {
            get { return typeof (List<ContentReference>); }
        }

        public override object SaveData(PropertyDataCollection properties)
        {
            var stringList = References.Select(r => r.ToString());
            return string.Join(Separator.ToString(), stringList);
        }

        public override bool IsNull
        {
            // Reading References here triggers parsing, so an empty or unset string counts as
            // null.
            get { return References.Count == 0; }
        }
        public override object Value
        {
            get
            {
                return References;
            }
            set
            {
                // A value of any other type, including null, is ignored and the current references
                // are kept.
                if (value is List<ContentReference>)
                {
                    _references = value as List<ContentReference>;
                    _loaded = true;
                }
                else if (value is string)
                {
                    LongString = value as string;
                    _loaded = false;
                }
            }
        }

        public override bool IsModified
        {
            get
            {
                // Always true, whatever has been assigned, so any check of this flag sees the
                // property as changed.
                return true;
            }
        }

        public override IPropertyControl CreatePropertyControl()
        {
            return null;
        }
    }
}
