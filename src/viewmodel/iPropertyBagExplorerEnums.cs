/*
 * Shared enumerations and delegate signatures for the explorer's view model, status reporting and
 * text search options.
 */
namespace iPropertyBagExplorer.viewmodel
{
  public enum PropertyBagSourceType
  {
    Xml,
    Json,
    Unknown
  }

  /// <summary>
  /// Handler signature for passing the newly selected bag item to listeners.
  /// </summary>
  public delegate void SelectedBagItemChangedHandler(object sender, PropertyBagItemVM newSelectedItem);
  /// <summary>
  /// Handler signature for passing the view mode just chosen.
  /// </summary>
  public delegate void ViewModeChangedHandler(object sender, BagViewMode newMode);
 
  public enum BagViewMode { viewAll, viewContainers, viewXsd, _unknown };
}

namespace iPropertyBagExplorer
{
  /// <summary>
  /// Explicit values fix each member's integer, so values stored or compared as numbers keep their
  /// meaning if members are reordered.
  /// </summary>
  public enum iStatusFinal { ok=0, inError=1, warning=2, unknown=3 };
  public enum iTaskStatus { initialized = 0, running = 1, started = 2, success = 3, inError = 4, partialError = 5, unknown = 6 };
  public enum typeReponse { TYPE_RESPONSE_DEFAUT = 0, TYPE_RESPONSE_INFORMATION = 1, TYPE_RESPONSE_BUSINESS = 2, TYPE_RESPONSE_TECHNIQUE = 3 };
  public enum codeReponse { TYPE_RESPONSE_DEFAUT = 0, TYPE_RESPONSE_INFORMATION = 1, TYPE_RESPONSE_BUSINESS = 2, TYPE_RESPONSE_TECHNIQUE = 3 };
}

namespace iPropertyBagExplorer.Search
{
  /// <summary>
  /// Explicit values pin each match scope to a fixed integer.
  /// </summary>
  public enum TextSearchMatchScope { Contains = 0, Exact = 1, StartsWith = 2, EndsWith = 3 };
}
