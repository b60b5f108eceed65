using System;
using System.Collections.Generic;

namespace System.Resources
{
    /// <summary>A easy to use resource management wrapper class altering a dictionary, containing any information of the resource.</summary>
    /// <remarks>The static class <c>ResourceManagerROS</c> provides management of resource values, represented by <c>ResXInfo</c> objects.
    /// String key must be unique. This class is a glorified dictionary.</remarks>
    public static class ResourceManagerROS
    {
        /// <summary>Checks if the resource manager knows a resource named by <paramref name="key"/>.</summary>
        /// <remarks>On exit, <c>ContainsKey</c> returns <c>true</c> if the resource manager knows a resource named by <paramref name="key"/>, 
        /// <c>false</c> otherwise.
        /// Please use this method to check at run-time whether a resource previously has been registered with <c>Add</c>.</remarks>
        /// <param name="key">Name used to register a resource.</param>
        public static Boolean ContainsKey(String key)
        {
            // State is static and never cleared, so every file parsed in one process adds to the
            // same set. Keys use the default ordinal, case-sensitive comparer: "Name" and "name"
            // are separate resources. A null key throws ArgumentNullException.
            return _elements.ContainsKey(key);
        }

        /// <summary>Gets the resource denoted by <paramref name="key"/> registered in the resource manager.</summary>
        /// <remarks>On exit, <c>GetResXInfo</c> returns the resource named by <paramref name="key"/> registered in the
        /// resource manager or <c>NULL</c>, if <paramref name="key"/> couldn't be found. Please use <c>ContainsKey</c> to check whether
        /// <paramref name="key"/> has been registered already.</remarks>
        /// <param name="key">Name used to register a resource.</param>
        public static ResXInfo GetResXInfo(String key)
        {
            // Returns null for an unknown name rather than throwing.
            if (_elements.ContainsKey(key))
                return _elements[key];

            return null;
        }

        /// <summary>Registers the resource <paramref name="value"/> with the name <paramref name="key"/> in the resource manager.</summary>
        /// <param name="key">The name used to register the resource with the resource manager.</param>
        /// <param name="value">The resource to register with the resource manager.</param>
        /// <exception cref="System.ArgumentNullException">On entry, <paramref name="key"/> is <c>NULL</c>, <c>empty</c> or <c>whitespace</c>
        /// or <paramref name="value"/> is set to <c>NULL</c>.</exception>
        /// <exception cref="System.FieldAccessException">On entry, <paramref name="key"/> is already registered.</exception>
        public static void Add(String key, ResXInfo value)
        {
            // Whitespace-only keys are also rejected with ArgumentNullException, not just null
            // ones.
            if (String.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");

            // Duplicates throw here; the reader checks ContainsKey first and skips the entry
            // instead.
            if (_elements.ContainsKey(key))
                throw new FieldAccessException("Key already exists.");

            _elements.Add(key, value);
        }

        /// <summary>
        /// Adding a resource while this enumerator is in use makes its next MoveNext throw
        /// InvalidOperationException.
        /// </summary>
        public static Dictionary<String, ResXInfo>.Enumerator GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        /// <summary>Private member data holding all resources with a name, describing the resource.</summary>
        private static Dictionary<String, ResXInfo> _elements = new Dictionary<string, ResXInfo>();
    }
}
