/*
 * Visual-tree helpers for finding a descendant of a given type and for scrolling a tree item into
 * view when its container may not have been generated yet.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows;
using iPropertyBagExplorer.viewmodel;

namespace iPropertyBagExplorer.controls
{
  public static class UiTools
  {

    /// <summary>
    /// Depth-first search. Each child is tested before its own descendants, so the first match in
    /// that order wins, and null means no match.
    /// </summary>
    public static T FindVisualChild<T>(this Visual visual) where T : Visual
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
      {
        Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
        if (child != null)
        {
          T correctlyTyped = child as T;
          if (correctlyTyped != null)
          {
            return correctlyTyped;
          }

          T descendent = FindVisualChild<T>(child);
          if (descendent != null)
          {
            return descendent;
          }
        }
      }
      return null;
    }


    public static TreeViewItem BringItemIntoView(this ItemsControl container, PropertyBagItemVM item)
    {
      if (container == null || item == null)
        return null;

      VirtualizingStackPanel virtualizingStackPanel = UiTools.FindVisualChild<VirtualizingStackPanel>(container);
      TreeViewItem treeItem = (TreeViewItem)container.ItemContainerGenerator.ContainerFromItem(item);
      // Only the container's own Items are searched, so an item nested deeper gives -1.
      int index = container.Items.IndexOf(item);

      // Without a virtualizing panel, or for an item not directly in this container, the existing
      // container is used. It is null when it has not been generated, and then nothing scrolls.
      if (virtualizingStackPanel == null || index < 0)
      {
        if (treeItem != null) treeItem.BringIntoView();
        return treeItem;
      }

      // The container is looked up again after scrolling, as it may only exist from then on.
      virtualizingStackPanel.BringIndexIntoViewPublic(index);
      return (TreeViewItem)container.ItemContainerGenerator.ContainerFromItem(item);
    }

  }


}
