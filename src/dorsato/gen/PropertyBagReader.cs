using dorsato.ToolBox;
using iPropertyBagExplorer.Search;

namespace dorsato.gen
{
    /// <summary>
    /// Shared services for reading property bags.
    /// </summary>
    public class PropertyBagReader
    {
        public static PropertyBagReader Instance { get; } = new PropertyBagReader();

        /// <summary>
        /// The text finder over search results; with no search text it returns what it is given.
        /// </summary>
        public TextSearchFinder<ObjProperty> TextFinder { get; } = new TextSearchFinder<ObjProperty>();
    }
}
