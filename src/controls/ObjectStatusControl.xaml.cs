using System;
using System.Windows;
using System.Windows.Controls;


namespace iPropertyBagExplorer.controls
{
  public partial class ObjectStatusControl : UserControl
  {

    public ObjectStatusControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Unchecks toggle_obj_status and returns true only when focus moves to a Control outside this
    /// one; null and non-Control targets return false.
    /// </summary>
    internal bool CollapseMessages(object newFocusedItem)
    {
      Control control = newFocusedItem as Control;
      try
      {
        if (control != null && !(this.IsAncestorOf(control)))
        {
          this.toggle_obj_status.IsChecked = false;
          return true;
        }
      }
      catch (Exception) { }
      return false;
    }
  }
}
