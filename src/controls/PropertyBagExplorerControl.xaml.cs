using System.Windows.Controls;
using System.Windows.Input;
using iPropertyBagExplorer.viewmodel;

namespace iPropertyBagExplorer.controls
{
  public partial class PropertyBagExplorerControl : UserControl
  {
    public PropertyBagExplorerControl()
    {
      InitializeComponent();
      // Node names depend on the view mode, so the tree is drawn again when it changes.
      ViewModel.ViewModeChanged += (sender, mode) => this.treeView.Items.Refresh();
    }

    private PropertyBagVM ViewModel
    {
      get { return (PropertyBagVM)this.DataContext; }
    }

    /// <summary>
    /// Selects the tree item of the picked search result, expanding its parents, and brings it
    /// into view.
    /// </summary>
    private void listFiltered_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      PropertyBagItemVM picked = this.listFiltered.SelectedItem as PropertyBagItemVM;
      PropertyBagItemVM item = picked == null ? null : ViewModel.FindItem(picked.Node, true);
      if (item == null) return;
      item.IsSelected = true;
      this.treeView.BringTreeViewItemIntoView(item);
    }

    /// <summary>
    /// Shows a node name's tooltip only when the name is trimmed.
    /// </summary>
    private void NodeName_ToolTipOpening(object sender, ToolTipEventArgs e)
    {
      e.Handled = !((TextBlock)sender).IsTextTrimmed();
    }

    private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      this.objectStatus.CollapseMessages(e.NewFocus);
    }
  }
}
