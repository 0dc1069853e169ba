/*
 * Scrolls a WPF TreeView to a PropertyBagItemVM by walking up its ParentItem chain, bringing each
 * ancestor into view before its child so that the child's container exists.
 */
namespace iPropertyBagExplorer.viewmodel {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public static partial class TreeViewItemFinder {

        /// <summary>
        /// http://stackoverflow.com/questions/183636/how-to-scroll-to-an-item-in-a-tree-view
        /// USAGE:
        /// BringTreeViewItemIntoView(treeView, item);
        /// </summary>
        public static TreeViewItem BringTreeViewItemIntoView(this TreeView treeView, PropertyBagItemVM item) {
            if (item == null) return null;
            // Recursion reaches the top first: a top-level item has a null ParentItem, so the call
            // returns null and the tree view itself is searched. For C under B under A, A is
            // brought into view in the tree, then B inside A's container, then C inside B's.
            var itemsControl = BringTreeViewItemIntoView(treeView, item.ParentItem)??(ItemsControl)treeView;
            return iPropertyBagExplorer.controls.UiTools.BringItemIntoView(itemsControl, item);
        }

        /// <summary>
        /// Depth-first search of the visual tree that checks each child before that child's own
        /// descendants and returns the first element of type T; null when none is found.
        /// </summary>
        private static T FindVisualChild<T>(this Visual visual) where T : Visual {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
                Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
                if (child != null) {
                    T correctlyTyped = child as T;
                    if (correctlyTyped != null) {
                        return correctlyTyped;
                    }

                    T descendent = FindVisualChild<T>(child);
                    if (descendent != null) {
                        return descendent;
                    }
                }
            }
            return null;
        }
    }
}
