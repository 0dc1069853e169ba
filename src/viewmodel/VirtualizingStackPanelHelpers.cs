/*
 * Helpers that scroll a virtualizing stack panel to an item given by its index.
 */
namespace iPropertyBagExplorer.viewmodel {
    using System.Windows.Controls;

    // Source: http://stackoverflow.com/questions/183636/how-to-scroll-to-an-item-in-a-tree-view/183751#183751
    public static class VirtualizingStackPanelHelpers {
        #region BringIntoView

        public static void BringIntoView(this VirtualizingStackPanel panel, object obj, int index) {
            // Does nothing unless obj is a PropertyBagItemVM; the index goes to the panel's public
            // BringIndexIntoViewPublic.
            PropertyBagItemVM item = obj as PropertyBagItemVM;
            if (item == null) return;
            panel.BringIndexIntoViewPublic(index);
        }
        #endregion
    }

    /// <summary>
    /// Subclass that makes the protected BringIndexIntoView callable through a public method.
    /// </summary>
    public class MyVirtualizingStackPanel : VirtualizingStackPanel {
        public void BringIntoView(int index) {
            this.BringIndexIntoView(index);
        }
    }
}
