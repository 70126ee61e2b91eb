/*
 * A connection dialog. It fills the TCP host and port from saved settings and enables those fields
 * only while the TCP option is checked. On Connect it stores the fields back into the settings and
 * asks TankConnection to connect to the chosen host.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for ConnectWindow.xaml
    /// </summary>
    public partial class ConnectWindow : Window
    {
        public ConnectWindow()
        {
            InitializeComponent();

            tcpHost.Text = Properties.Settings.Default.TcpHost;
            tcpPort.Init(Properties.Settings.Default.TcpPort, null);
            tcpRadio.Checked += RadioButton_Checked;
            usbRadio.Checked += RadioButton_Checked;
        }

        void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Only the TCP option needs host and port, so checking USB disables both fields.
            tcpHost.IsEnabled = tcpRadio.IsChecked.Value;
            tcpPort.IsEnabled = tcpRadio.IsChecked.Value;
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.TcpHost = tcpHost.Text;
            Properties.Settings.Default.TcpPort = (ushort)tcpPort.Value;

            string hostId;
            if (usbRadio.IsChecked.GetValueOrDefault() == true)
            {
                // USB connections use the stored UsbHost setting rather than typed text.
                hostId = Properties.Settings.Default.UsbHost;
            }
            else if (tcpRadio.IsChecked.GetValueOrDefault() == true)
            {
                hostId = tcpHost.Text;
            }
            else
            {
                // Reached only when neither option is checked.
                throw new InvalidOperationException("Connection method is not valid.");
            }

            // The port is passed even for USB, and the window is not closed here.
            TankConnection.Instance.ConnectToTank(true, passwordInput.Password, hostId, (ushort)tcpPort.Value);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
