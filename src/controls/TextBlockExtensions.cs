/*
 * Tells whether the text of a single-line TextBlock is wider than the space it was given.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;

namespace iPropertyBagExplorer.controls
{
  public static class TextBlockExtensions
  {
    public static bool IsTextTrimmed(this TextBlock textBlock)
    {
      // Wrapping text is not measured and always counts as untrimmed.
      if (textBlock.TextWrapping != System.Windows.TextWrapping.NoWrap)
        return false;

      Typeface typeface = new Typeface(
          textBlock.FontFamily,
          textBlock.FontStyle,
          textBlock.FontWeight,
          textBlock.FontStretch);

      FormattedText formattedText = new FormattedText(
          textBlock.Text,
          Thread.CurrentThread.CurrentCulture,
          textBlock.FlowDirection,
          typeface,
          textBlock.FontSize,
          textBlock.Foreground);

      // Compares unwrapped text width with the laid-out width, so text measuring 120 in a block
      // 100 wide gives true.
      return formattedText.Width > textBlock.ActualWidth;
    }
  }

}
