/*
 * Connects the menu commands to dialogs, the TankConnection and TankHandler singletons, and the
 * graph control, and keeps the menus enabled or disabled to match the connection and the loaded
 * tank. On Loaded it checks for the language files, loads the tree and draws the graph with the
 * current checkbox choices. It then sets both states to false, and only after that registers
 * SetConnected and SetLoaded as callbacks, so later changes update the UI. Settings.Instance backs
 * the checkboxes and is saved when the window closes. The connect and download dialogs are kept in
 * fields so that those callbacks can close them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows.Forms;
using WinGraphConnection;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        // Child windows
        private ConnectWindow connectWindow = null;
        /// <summary>
        /// Unlike the other dialogs, these two are kept as fields so SetConnected and SetLoaded can
        /// close them from a callback while they are open.
        /// </summary>
        private DownloadWindow downloadWindow = null;

        #region Constructors

        public Window1()
        {
            InitializeComponent();

            // Initialize the DataContext
            DataContext = this;

            // Initialize settings set
            showTempSelect.DataContext = Settings.Instance;
            // The three display checkboxes bind to Settings.Instance, which the App constructor
            // has already loaded before this window exists.
            showAlarmSelect.DataContext = Settings.Instance;
            showVolumeSelect.DataContext = Settings.Instance;

            Loaded += new RoutedEventHandler(Window1_Loaded);
            Closed += new EventHandler(Window1_Closed);
        }

        private void Window1_Closed(object sender, EventArgs e)
        {
            // Persists the checkbox states and any options changed during the session.
            Settings.Instance.Save();
        }

        ~Window1()
        {
        }

        #endregion

        #region Eventhandlers

        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            // Make sure language files exist and inform the user if they doesnt
            CheckLanguageFilesAvailability();

            // Load database tree
            LoadDatabaseTree();

            // Show menu
            Display_Click(null, null);

            // Disconnected and unloaded are the starting UI states, and the callbacks registered
            // below change them only when the connection or the tank changes.
            SetConnected(false);

            SetLoaded(false);

            // From here on SetConnected runs on connection changes, which is how the connect
            // dialog gets closed once a connection succeeds.
            TankConnection.Instance.Register(new TankConnection.OnConenctionChange(SetConnected));

            // From here on SetLoaded runs on tank changes, enabling the save, export and print
            // menus and closing the download dialog.
            TankHandler.Instance.Register(new TankHandler.OnTankChange(SetLoaded));
        }
        #endregion

        #region Language

        private void CheckLanguageFilesAvailability()
        {
            System.IO.FileInfo enLangFile;
            System.IO.FileInfo svLangFile;

            string resourcesFolder = System.Windows.Forms.Application.StartupPath + @"\Resources\";

            bool enExists = false;
            bool svExists = false;

            enLangFile = new System.IO.FileInfo(resourcesFolder + @"en.config");
            enExists = enLangFile.Exists;
            svLangFile = new System.IO.FileInfo(resourcesFolder + @"sv.config");
            svExists = svLangFile.Exists;

            // One message covers either file or both being missing, and startup goes on
            // afterwards, so the window still opens.
            if (enExists == false || svExists == false)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.etLanguageFilesNotFound,
                                                     Properties.Resources.etLanguageFilesNotFound_title,
                                                     System.Windows.Forms.MessageBoxButtons.OK,
                                                     System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }
        #endregion

        #region Methods

        public void LoadDatabaseTree()
        {
            mainGraphControl.LoadTree();
        }
        #endregion

        #region Menu events

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // A new dialog is made on each click, and the field is overwritten so that
            // SetConnected closes the most recent one.
            connectWindow = new ConnectWindow();

            // Setting owner makes the child window stay on top
            connectWindow.Owner = this;
            connectWindow.ShowDialog();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            string fileName;

            // The tank is loaded only when this returns true with a file name.
            if (TankDialog.GetOpenFileName(out fileName))
            {
                mainGraphControl.LoadTank(fileName);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Tank tank = TankHandler.Instance.CurrentTank;

            // Without a current tank an error box is shown and nothing is written.
            if (tank == null)
            {
                ErrorBox.Show(Properties.Resources.etNoTank);
                return;
            }

            string fileName;

            if (TankDialog.GetSaveFileName(out fileName, tank.SerialNumber, this))
            {
                TankHandler.Instance.SaveTank(fileName, tank);
                // The tree is reloaded after each save.
                mainGraphControl.LoadTree();
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void Display_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked values are passed through as bool?; Window1_Loaded calls this handler with
            // null sender and args, which works because neither is used.
            mainGraphControl.Display(showTempSelect.IsChecked,
                                     showVolumeSelect.IsChecked,
                                     showAlarmSelect.IsChecked);

        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            // The language is captured before the dialog opens, so a change made inside it can be
            // detected afterwards and the user told to restart.
            var language = Settings.Instance.Language;

            OptionsWindow dialog = new OptionsWindow();
            dialog.Owner = this;
            dialog.ShowDialog();

            if (Settings.Instance.Language != language)
            {
                System.Windows.MessageBox.Show(Properties.Resources.itRestartForLanguageChange);
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Help opens with no parent control, using the help file path stored as a string
            // resource.
            System.Windows.Forms.Help.ShowHelp(null, Properties.Resources.helpFile);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow about = new AboutWindow();
            about.Owner = this;

            about.ShowDialog();
        }

        private void TanklogFetch_Click(object sender, RoutedEventArgs e)
        {
            // Kept in a field so SetLoaded can close it once a tank is loaded.
            downloadWindow = new DownloadWindow();
            downloadWindow.Owner = this;
            downloadWindow.ShowDialog();
        }

        private void UnitSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow settingswindow = new SettingsWindow();
            settingswindow.Owner = this;
            settingswindow.ShowDialog();
        }

        #endregion
        
        /// <summary>
        /// Connect is enabled exactly when there is no connection, and disconnect and the
        /// connection-only menus follow the state. On connect it also closes any open connect
        /// dialog and brings this window forward.
        /// </summary>
        private void SetConnected(bool state)
        {
            if (state)
            {
                connectedText.Text = Properties.Resources.otConnected;
                connectedImage.Source = (ImageSource)FindResource("imgConnected");
                
                if (connectWindow != null)
                    connectWindow.Close();

                this.Activate();
            }
            else
            {
                connectedText.Text = Properties.Resources.otNotConnected;
                connectedImage.Source = (ImageSource)FindResource("imgNotConnected");
            }

            connectMenu.IsEnabled = !state;

            disconnectMenu.IsEnabled = state;
            binaryMenu.IsEnabled = state;
            logMenu.IsEnabled = state;
            syslogMenu.IsEnabled = state;
            featureMenu.IsEnabled = state;
        }

        /// <summary>
        /// Save, export and print follow the loaded state, while the download dialog is closed on
        /// every call, whether the state is true or false.
        /// </summary>
        private void SetLoaded(bool state)
        {
            saveMenu.IsEnabled = state;
            exportMenu.IsEnabled = state;
            printMenu.IsEnabled = state;

            if (downloadWindow != null)
                downloadWindow.Close();
        }

        private void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            // Menus are not changed here; they change only through SetConnected.
            TankConnection.Instance.DisconnectTank();
        }

        /// <summary>
        /// Only REQUEST_LOGS is expected here, and it reports the syslog fetch error. Any other
        /// request shows a generic message. The result is always true.
        /// </summary>
        bool ResultHandler(NetworkResult result)
        {
            switch (result.request)
            {
                case NetworkRequest.REQUEST_LOGS:
                    if(result.error)
                        ErrorBox.Show(Properties.Resources.eFetchSyslog);
                    break;

                default:
                    ErrorBox.Show("unknown request to resulthandler");
                    break;
            }

            return true;
        }

        private void SyslogFetch_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog;

            dialog = new Microsoft.Win32.SaveFileDialog();
            // Default name offered in the save dialog, which the user may change.
            dialog.FileName = "ArgosLog.wlog";                  

            bool? result = dialog.ShowDialog();

            // The request starts only when the dialog is confirmed, and ResultHandler receives its
            // outcome.
            if (result == true)
                TankConnection.Instance.RequestSyslog(15, dialog.FileName,2, ResultHandler);
        }
        
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog;

            dialog = new Microsoft.Win32.OpenFileDialog();
            // Lists .bin files first, with an all-files option as a fallback.
            dialog.Filter = "BIN Files (*.bin)|*.bin|All Files (*.*)|*.*";
            dialog.Multiselect = false;                    

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                TankConnection.Instance.DownloadFile(dialog.FileName);           
            }                    
        }

        private void Feature_Click(object sender, RoutedEventArgs e)
        {
            FeatureWindow featurewindow = new FeatureWindow();
            featurewindow.Owner = this;
            featurewindow.ShowDialog();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            PrintWindow printwindow = new PrintWindow(mainGraphControl);
            printwindow.Owner = this;
            printwindow.ShowDialog();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Export is refused with a message unless the value 2 bit is set in the connection's
            // feature flags.
            if ((TankConnection.Instance.GetFeatures() & 2) == 0){        
                Microsoft.VisualBasic.Interaction.MsgBox(Properties.Resources.otEnableTankvagt, Microsoft.VisualBasic.MsgBoxStyle.OkOnly, "");
                return;
            }

            Tank tank = TankHandler.Instance.CurrentTank;
            
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = Settings.Instance.TankPath;

            // The same local array is passed by ref to all three WHConfig getters, so any change
            // one getter makes is seen by the next.
            int[] parameters = tank.Parameters;
            
            // The folder dialog opens at the saved tank path, and the CSV is written only when the
            // user confirms with OK.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CSVExporter.Export(tank, dlg.SelectedPath, WHConfig.Instance.GetTankVaktFarmerID(ref parameters), 
                    WHConfig.Instance.GetTankVaktTankNo(ref parameters), WHConfig.Instance.GetTankVaktInitials(ref parameters) );                
            }
        }
    }
}
