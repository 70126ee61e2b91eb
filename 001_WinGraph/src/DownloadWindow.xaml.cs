/*
 * A download dialog. Connect asks TankConnection to request the tank log for the entered week
 * value, which starts at 0, and leaves the window open; Cancel closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for DownloadWindow.xaml
    /// </summary>
    public partial class DownloadWindow : Window
    {
        public DownloadWindow()
        {
            InitializeComponent();

            weekInput.Init(0, null);
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            TankConnection.Instance.RequestTanklog(weekInput.Value);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
