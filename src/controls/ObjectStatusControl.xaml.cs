/*
 * Shows the status messages of the view model set as its data context, and lets the window fold
 * the message panel when focus leaves it. The control follows whichever INotifyPropertyChanged
 * object is the data context, moving its subscription when that changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace iPropertyBagExplorer.controls
{
  public partial class ObjectStatusControl : UserControl
  {

    public ObjectStatusControl()
    {
      InitializeComponent();
      this.DataContextChanged += ObjectStatusControl_DataContextChanged;
    }

    /// <summary>
    /// With every filter on, StatusMessages hands back the same plain list, so the grid is
    /// refreshed each time the view model raises it.
    /// </summary>
    private void ObjectStatusControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Dropping the old subscription stops an abandoned model from keeping this control alive and
      // triggering refreshes.
      if (e.OldValue is INotifyPropertyChanged oldModel) oldModel.PropertyChanged -= StatusModel_PropertyChanged;
      if (e.NewValue is INotifyPropertyChanged newModel) newModel.PropertyChanged += StatusModel_PropertyChanged;
    }

    private void StatusModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // A null property name means every property changed. The refresh is queued on the dispatcher
      // because the event may come from another thread.
      if (e.PropertyName == null || e.PropertyName == "StatusMessages")
        this.Dispatcher.BeginInvoke(new Action(() => this.listBoxMessages.Items.Refresh()));
    }

    /// <summary>
    /// Returns true only after unchecking the toggle because focus went to a Control outside this
    /// one. Non-Control items, focus inside, or an exception give false.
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
