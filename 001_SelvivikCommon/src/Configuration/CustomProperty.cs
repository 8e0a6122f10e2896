using System;
using System.Collections;
using System.Collections.Generic;

namespace Selvivik.Common.Configuration
{
    /// <summary>
    /// The settings read from the configuration file, by key: value, description, category, type
    /// and whether the value is a member of an enum.
    /// </summary>
    public class CustomProperty : IEnumerable<CustomProperty.Entry>
    {
        public class Entry
        {
            public string Name { get; set; }
            public object Value { get; set; }
            public string Description { get; set; }
            public string Category { get; set; }
            public Type Type { get; set; }
            public bool IsReadOnly { get; set; }
            public bool IsVisible { get; set; }
            public bool IsEnum { get; set; }
        }

        private readonly Dictionary<string, Entry> items = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Adds the setting, or replaces an earlier one with the same key.</summary>
        public void AddProperty(string name, object value, string description, string category, Type type, bool isReadOnly, bool isVisible, bool isEnum)
        {
            items[name] = new Entry { Name = name, Value = value, Description = description, Category = category, Type = type, IsReadOnly = isReadOnly, IsVisible = isVisible, IsEnum = isEnum };
        }

        /// <summary>The setting with this key, or null.</summary>
        public Entry this[string name]
        {
            get
            {
                Entry item;
                return name != null && items.TryGetValue(name, out item) ? item : null;
            }
        }

        public int Count { get { return items.Count; } }

        public IEnumerator<Entry> GetEnumerator() { return items.Values.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
