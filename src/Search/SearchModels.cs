#region using statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace iPropertyBagExplorer.Search
{
    #region attributes

    /// <summary>
    /// Use to annotate model properties that should NOT be searched.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SearchExcludeAttribute : Attribute
    {
        public SearchExcludeAttribute() : base()
        { }
    }


    /// <summary>
    /// Use to annotate model properties that are RANGE properties
    /// and carry a DataType for their Min/Max values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SearchRangeMinMaxAttribute : Attribute
    {
        public Type DataType { get; set; } = typeof(int);

        public SearchRangeMinMaxAttribute() : base()
        { }
    }

    #endregion

    #region text search object

    /// <summary>
    /// Class manages search criteria and filters items by string matching.
    /// 
    /// Also
    /// - Builds the list of searchable properties
    /// - Checks whether a search term was set
    /// - Performs search of one item
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TextSearchFinder<T>
        where T : class
    {

        #region vars

        private string _searchText;
        private List<string> _excludePropertyNames = new List<string>();
        private TextSearchMatchScope _matchScope = TextSearchMatchScope.Contains;
        private List<PropertyInfo> _textProperties = new List<PropertyInfo>();
        /// <summary>
        /// Case-insensitive by default; this applies to Contains, StartsWith and EndsWith.
        /// </summary>
        private StringComparison _stringCompareOption = StringComparison.OrdinalIgnoreCase;

        #endregion

        #region constructors

        public TextSearchFinder()
        {
            BuildPropertySet();
        }

        public TextSearchFinder(TextSearchMatchScope scope, string textToSearch)
        {
            BuildPropertySet();
            _matchScope = scope;
            _searchText = textToSearch;
        }

        public TextSearchFinder(TextSearchMatchScope scope, string textToSearch, List<string> excludePropertyNames)
        {
            BuildPropertySet();
            _matchScope = scope;
            _searchText = textToSearch;

            if (excludePropertyNames != null)
            {
                _excludePropertyNames = new List<string>(excludePropertyNames);
                // Rebuild so the copied names take effect; the build above ran while the exclusion
                // list was still empty.
                BuildPropertySet();
            }
        }

        #endregion

        #region properties

        public StringComparison StringCompareOption
        {
            get { return _stringCompareOption; }
            set
            {
                _stringCompareOption = value;
            }
        }

        #endregion

        #region properties setup and methods

        /// <summary>
        /// Clears and refills the cached property list; it must run after every change to the
        /// exclusion list.
        /// </summary>
        private void BuildPropertySet()
        {

            // GetProperties() returns public instance and static properties. The result is cached
            // in _textProperties so each search reuses it.
            var props = typeof(T)
                        .GetProperties()
                        .Where(p => CanIncludeProperty(p));

            _textProperties.Clear();
            foreach (PropertyInfo prop in props)
            {
                _textProperties.Add(prop);
            }
            
        }

        /// <summary>
        /// Checks whether a specific property can be queried based on type and readability
        /// </summary>
        /// <param name="p">Property info from reflection</param>
        /// <returns></returns>
        private bool CanIncludeProperty(PropertyInfo p)
        {
            if (p == null)
                return false;

            if (!p.CanRead)
                return false;

            if (p.IsDefined(typeof(SearchExcludeAttribute)))
                return false;

            // Name comparison is ordinal and case-sensitive.
            if (_excludePropertyNames.Any(n => n == p.Name))
                return false;


            var pt = p.PropertyType;
            // Value types include enums, DateTime and nullable types, which are matched by their
            // ToString text. A null nullable value is a miss.
            if (pt == typeof(string) || pt.IsValueType)
                return true;

            return false;

        }

        public bool ExcludeProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            // A name that is already excluded returns false and leaves the property set unchanged.
            var exists = _excludePropertyNames.FirstOrDefault(n => n == name);
            if (exists != null)
                return false;


            _excludePropertyNames.Add(name);

            BuildPropertySet();

            return true;
        }

        public bool IncludeProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            var exists = _excludePropertyNames.FirstOrDefault(n => n == name);
            // Returns false when the name is not currently excluded.
            if (exists == null)
                return false;

            _excludePropertyNames.Remove(name);

            BuildPropertySet();

            return true;
        }

        /// <summary>
        /// List of property names that are excluded from the search
        /// </summary>
        public List<string> ExcludePropertyNames
        {
            // This is the live list. Names added or removed through it take effect only when
            // ExcludeProperty or IncludeProperty next rebuilds the property set.
            get { return _excludePropertyNames; }
        }

        #endregion

        #region search criteria

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (value == _searchText)
                    return;

                _searchText = value;
            }
        }

        public TextSearchMatchScope MatchScope
        {
            get { return _matchScope; }
            set
            {
                if (value == _matchScope)
                    return;

                _matchScope = value;
            }
        }

        #endregion

        #region search methods

        /// <summary>
        /// Returns the items that match the search text, or the source items
        /// unchanged if there is nothing to search
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> FindItems(IEnumerable<T> sourceItems)
        {
            // Count() enumerates the source once and the loop enumerates it again, so lazy sources
            // run twice. When nothing is searched, the same instance is returned, not a copy.
            if (sourceItems == null || sourceItems.Count() == 0 ||
                _textProperties.Count == 0 ||
                string.IsNullOrEmpty(_searchText))
                return sourceItems;

            List<T> matches = new List<T>();

            foreach (var item in sourceItems)
            {
                if (MatchItem(item))
                    matches.Add(item);
            }

            return matches;
        }

        /// <summary>
        /// Match a single item.
        /// </summary>
        /// <param name="srcItem">Item to match</param>
        /// <returns>true if match was found, false if no match was found</returns>
        protected bool MatchItem(T srcItem)
        {
            // A null item never matches, so FindItems drops null entries whenever it filters.
            if (srcItem == null)
                return false;

            // no search text or text blocks
            if (string.IsNullOrEmpty(_searchText) || _textProperties.Count < 1)
                return true;

            string val;

            // enumerate all text properties and do a string match
            foreach (PropertyInfo prop in _textProperties)
            {
                // Indexers pass CanIncludeProperty but throw on GetValue without index arguments.
                // Any exception here counts as a miss for that property only.
                try
                {
                    object obj = prop.GetValue(srcItem);
                    // Non-string values match by their text, so an int 42 with search text "4"
                    // matches under Contains.
                    val = obj == null ? null : obj.ToString();

                    if (string.IsNullOrEmpty(val))
                    {
                        // empty string is always a miss - go to next property
                        continue;
                    }
                }
                catch (Exception)
                {
                    // always a miss
                    continue;
                }


                switch (_matchScope)
                {
                    case TextSearchMatchScope.Contains:
                        if (val.IndexOf(_searchText, 0, _stringCompareOption) >= 0)
                            return true;

                        break;
                    case TextSearchMatchScope.EndsWith:
                        if (val.EndsWith(_searchText, _stringCompareOption))
                            return true;

                        break;
                    case TextSearchMatchScope.StartsWith:
                        if (val.StartsWith(_searchText, _stringCompareOption))
                            return true;

                        break;
                    case TextSearchMatchScope.Exact:
                        // Exact uses the == operator, an ordinal case-sensitive comparison, so
                        // StringCompareOption does not apply to this scope.
                        if (val == _searchText)
                            return true;

                        break;
                }
            }


            // nothing found
            return false;
        }
        #endregion
    }
    #endregion
}
