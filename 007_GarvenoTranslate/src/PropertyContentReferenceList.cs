/*
 * Custom property that keeps a list of content references in one long string, joined by a pipe
 * character. The string is parsed lazily on the first read of References and cached. When Value is
 * given a new string, the cached flag is cleared so the next read parses again. SaveData turns the
 * list back into the joined string, so references 5 and 7 are stored as "5|7".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;
using EPiServer.PlugIn;

namespace Garveno.Translate
{
    [PropertyDefinitionTypePlugIn(Description = "A property for list of strings", DisplayName = "String List")]
    public class PropertyContentReferenceList : PropertyLongString
    {
        List<ContentReference> _references;
        bool _loaded;
        protected char Separator = '|';

        public List<ContentReference> References
        {
            get
            {
                // Parses the stored long string only once; later reads return the cached list,
                // including any changes made to it.
                if (!_loaded)
                {
                    FromString(base.LongString);
                    _loaded = true;
                }
                return _references;
            }
        }

        private void FromString(string value)
        {
            _references = new List<ContentReference>();
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // Empty segments are dropped, so "5||7" yields two references.
            foreach (string id in value.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                _references.Add(new ContentReference(id));
            }
        }

        public override Type PropertyValueType { get { return typeof(List<ContentReference>); } }

        public override object SaveData(PropertyDataCollection properties)
        {
            IEnumerable<string> linestrings = from r in References
                                              select r.ToString();
            return string.Join(Separator.ToString(), linestrings);
        }

        public override bool IsNull { get { return References.Count < 0; } }

        public override object Value
        {
            get
            {
                return References;
            }
            set
            {
                // Values of any other type are ignored and leave the current list and string
                // unchanged.
                if (value is List<ContentReference>)
                {
                    _references = value as List<ContentReference>;
                    _loaded = true;
                }
                else if (value is string)
                {
                    this.LongString = value as string;
                    _loaded = false;
                }
            }
        }

        public override bool IsModified
        {
            get { return true; }
        }

        public override EPiServer.Core.IPropertyControl CreatePropertyControl()
        {
            return null;
        }

        
    }
}
