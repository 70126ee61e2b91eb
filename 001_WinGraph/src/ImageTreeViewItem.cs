/*
 * Builds a tree item whose header is a horizontal panel holding an image and then a text block.
 * SelectedImage and Text read and write those two children directly, so the header keeps the same
 * two elements for the item's whole life.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WinGraph
{
    /// <summary>
    /// A tree item whose header shows an image before its text.
    /// </summary>
    public class ImageTreeViewItem : TreeViewItem
    {
        private Image image;
        private TextBlock text;

        public ImageTreeViewItem()
        {
            StackPanel header = new StackPanel();
            header.Orientation = Orientation.Horizontal;
            image = new Image();
            // The fixed 16 by 16 box makes images of any source size scale to the same icon size.
            image.Width = 16;
            image.Height = 16;
            // A 4-unit right margin keeps the text from touching the image.
            image.Margin = new Thickness(0, 0, 4, 0);
            text = new TextBlock();
            header.Children.Add(image);
            header.Children.Add(text);
            // Header now holds the panel rather than a string, so any code that reads Header as
            // text gets a StackPanel; the text is reached through Text.
            Header = header;
        }

        public ImageSource SelectedImage
        {
            get { return image.Source; }
            set { image.Source = value; }
        }

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }
    }
}
