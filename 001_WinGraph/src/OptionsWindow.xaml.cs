/*
 * Lets the user edit the tank path, temperature unit and language held in the shared Settings
 * instance. The constructor fills the controls from the current settings, the folder button
 * replaces the path text through a Windows Forms folder dialog, and the save handler writes the
 * controls back to Settings and closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WinGraph
{
    public partial class OptionsWindow : Window
    {
        public OptionsWindow()
        {
            InitializeComponent();

            if (Settings.Instance.TemperatureUnit.IsCelsius())
            {
                pickCelsius.IsChecked = true;
            }
            else
            {
                pickFahrenheit.IsChecked = true;
            }
            dirPick.Text = Settings.Instance.TankPath;

            Dictionary<string, string> langs = Settings.Instance.Languages;
            // Each pair is added whole, so save_Click can cast SelectedItem back and read its Key;
            // the entry matching the current language is the one just added, at index Count - 1.
            foreach (KeyValuePair<string, string> lang in langs)
            {
                langPick.Items.Add(lang);

                if (Settings.Instance.Language == lang.Key)
                {
                    langPick.SelectedIndex = langPick.Items.Count - 1;
                }
            }
        }

        private void dir_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Change the title of the browser box
            dialog.Description = Properties.Resources.dtSelectPath;

            // Change the initial path of the browser box
            dialog.SelectedPath = dirPick.Text;
            // Canceling the dialog leaves the path text unchanged.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                dirPick.Text = dialog.SelectedPath;
            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            Settings.Instance.TankPath = dirPick.Text;
            // Any state other than Celsius checked saves Fahrenheit.
            if (pickCelsius.IsChecked.Value)
            {
                Settings.Instance.SetCelsius();
            }
            else
            {
                Settings.Instance.SetFahrenheit();
            }
            // With no language selected, the stored language is kept.
            if (langPick.SelectedItem != null)
            {
                KeyValuePair<string, string> lang = (KeyValuePair<string, string>)langPick.SelectedItem;
                Settings.Instance.Language = lang.Key;
            }
            this.Close();
        }
    }
}
