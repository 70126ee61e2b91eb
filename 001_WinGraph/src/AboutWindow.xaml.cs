using System.Windows;
namespace WinGraph
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// All content is declared in the XAML; the constructor only loads it.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
