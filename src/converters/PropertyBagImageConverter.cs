/*
 * Picks a tree item's icon source: the property image for leaves, an open or closed folder for
 * containers depending on expansion, and the closed folder otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using iPropertyBagExplorer.viewmodel;

namespace iPropertyBagExplorer.converters
{
    public class PropertyBagImageConverter : IValueConverter
    {
        /// <summary>
        /// Looked up once, when the type is first used, so Application.Current must exist by then;
        /// a missing or non-Image resource leaves the field null, and Convert returns null for that
        /// case.
        /// </summary>
        private static Image _imgHome = Application.Current.FindResource("imgHome") as Image;
        private static Image _imgProperty = Application.Current.FindResource("imgProperty") as Image;
        private static Image _imgFolder = Application.Current.FindResource("imgFolder") as Image;
        private static Image _imgFolderOpen = Application.Current.FindResource("imgFolderOpen") as Image;

        public object Convert(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            PropertyBagItemVM item = value as PropertyBagItemVM;

            // Values that are not a PropertyBagItemVM, and items without a Node, get the closed
            // folder icon.
            if (item == null || item.Node == null)
                return _imgFolder == null ? null : _imgFolder.Source;
            else if (!item.IsContainer)
                return _imgProperty == null ? null : _imgProperty.Source;
            else
                return item.IsExpanded ? (_imgFolderOpen == null ? null : _imgFolderOpen.Source) : (_imgFolder == null ? null : _imgFolder.Source);
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotImplementedException();
        }
    }
}
