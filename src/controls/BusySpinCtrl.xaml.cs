/*
 * Runs the StoryboardSpin resource while the control is shown and stops it when the control is
 * hidden. The visibility handler is attached from the Loaded event, so visibility changes before
 * the first load leave the storyboard alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace iPropertyBagExplorer.controls
{
  public partial class BusySpinCtrl : UserControl
  {
    public BusySpinCtrl()
    {
      InitializeComponent();
      this.Loaded += new RoutedEventHandler(BusySpinCtrl_Loaded);
    }

    void BusySpinCtrl_Loaded(object sender, RoutedEventArgs e)
    {
      this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(UserControl_IsVisibleChanged);
    }

    void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      try
      {
        // FindResource throws when no resource has this key, and the empty catch below swallows
        // that. A resource of another type becomes null through the cast and returns early.
        Storyboard storyboard = this.FindResource("StoryboardSpin") as Storyboard;
        if (storyboard == null) return;
        // Only a control that can be seen, its parents included, starts the storyboard.
        if (this.IsVisible)
          storyboard.Begin();
        else
          storyboard.Stop();
      }
      catch (System.Exception) { }
    }
  }
}
