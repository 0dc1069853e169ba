/*
 * Tree view control that sets its title in code after loading XAML, replacing any markup text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace iPropertyBagExplorer.controls
{
  public partial class PropertyBagTreeControl : UserControl
  {
    public PropertyBagTreeControl()
    {
      InitializeComponent();
      this.textBlockTitle.Text = "iJson Explorer";
    }

  }
}
