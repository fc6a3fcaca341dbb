// Stand-in for Sirenix Odin Inspector's attributes: editor-only metadata that changes nothing at run time.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValueDropdownAttribute : Attribute
    {
        public string ValuesGetter;
        public ValueDropdownAttribute(string valuesGetter) { ValuesGetter = valuesGetter; }
    }

    /// <summary>The entries of an inspector dropdown: a path-like label and its value.</summary>
    public class ValueDropdownList<T> : List<KeyValuePair<string, T>>
    {
        public void Add(string text, T value) => Add(new KeyValuePair<string, T>(text, value));
    }
}
