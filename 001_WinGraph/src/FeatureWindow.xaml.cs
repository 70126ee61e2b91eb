/*
 * Shows a window listing every WinGraphFeatures value with a lock or unlock image, built from the
 * feature bitmask read through TankConnection.Instance. Clicking an image asks the user for a
 * code. It then sends an unlock request for a locked feature or a lock request for an unlocked
 * one. ResultHandler receives the reply, reports a refusal in an error box and rebuilds the list
 * so the images match the new bitmask.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static CalraLor.NetworkProtocol;
using Microsoft.VisualBasic;
using WinGraph.Properties;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for FeatureWindow.xaml
    /// </summary>
    public partial class FeatureWindow : Window
    {
        public FeatureWindow()
        {
            InitializeComponent();

            LoadFeatures();
        }

        private void LoadFeatures()
        {
            // Clearing the children and rows first lets this method run again after each reply
            // without stacking duplicate rows.
            mainGrid.Children.Clear();
            mainGrid.RowDefinitions.Clear();

            // Read fresh on every rebuild; bit n set means the feature whose enum value is n is
            // enabled.
            uint features = TankConnection.Instance.GetFeatures();
            int row = 0;
            foreach (WinGraphFeatures feature in System.Enum.GetValues(typeof(WinGraphFeatures)))
            {
                mainGrid.RowDefinitions.Add(new RowDefinition());

                Image image = new Image();
                // The enum value is stored as a boxed byte and the click handlers unbox it with
                // (byte), so the stored type must stay byte.
                image.Tag = (byte)feature;
                image.Cursor = Cursors.Hand;
                // Shift binds tighter than &, so this tests bit (int)feature; feature 3 with
                // features 0b1000 counts as unlocked. Each image gets only one handler because the
                // grid is rebuilt rather than updated.
                if ((1 << (int)feature & features) > 0)
                {
                    image.Source = (ImageSource)this.FindResource("imgUnlocked");
                    image.MouseLeftButtonUp += new MouseButtonEventHandler(image_MouseLeftButtonUpDisableFeature);
                }
                else
                {
                    image.Source = (ImageSource)this.FindResource("imgLocked");
                    image.MouseLeftButtonUp += new MouseButtonEventHandler(image_MouseLeftButtonUpEnableFeature);
                }
                image.Stretch = Stretch.None;
                image.Cursor = Cursors.Hand;
                mainGrid.Children.Add(image);
                Grid.SetRow(image, row);
                Grid.SetColumn(image, 0);
                
                TextBlock block = new TextBlock();
                block.Padding = new Thickness(2);
                block.Text = feature.ToString();
                mainGrid.Children.Add(block);
                Grid.SetRow(block, row);
                Grid.SetColumn(block, 1);
                
                row++;
            }
        }

        /// <summary>
        /// Callback for both feature requests; the list is reloaded whether or not the reply is a
        /// nack, and true is returned for every request.
        /// </summary>
        private bool ResultHandler(WinGraphConnection.NetworkResult result)
        {
            switch (result.request)
            {
                case WinGraphConnection.NetworkRequest.REQUEST_FEATURE:
                    if (result.nack)
                        ErrorBox.Show(WinGraph.Properties.Resources.etFeatureCode);
                    LoadFeatures();
                    break;
                case WinGraphConnection.NetworkRequest.REQUEST_LOCK_FEATURE:
                    if (result.nack)
                        ErrorBox.Show(WinGraph.Properties.Resources.etFeatureDisable);
                    LoadFeatures();
                    break;
            }

            return true;
        }

        private void image_MouseLeftButtonUpDisableFeature(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;

            if (image != null)
            {
                // InputBox returns an empty string when cancelled or left blank, and in that case
                // no request is sent.
                string sCode = Microsoft.VisualBasic.Interaction.InputBox(WinGraph.Properties.Resources.otInputCode + ":", WinGraph.Properties.Resources.otDisableFeature, "", (int)this.Left, (int)this.Top);
                if (sCode != "")
                    TankConnection.Instance.LockFeature((byte)image.Tag, sCode, ResultHandler);
            }
        }

        /// <summary>
        /// Handler for locked features, the counterpart of the disable handler: it sends
        /// UnlockFeature with the entered code for the feature byte in the image's Tag.
        /// </summary>
        private void image_MouseLeftButtonUpEnableFeature(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;

            if (image != null)
            {
                string sCode = Microsoft.VisualBasic.Interaction.InputBox(WinGraph.Properties.Resources.otInputCode + ":", WinGraph.Properties.Resources.otUnlockFeatures, "", (int)this.Left, (int)this.Top);
                if (sCode != "")
                    TankConnection.Instance.UnlockFeature((byte)image.Tag, sCode, ResultHandler);
            }
        }
    }

    
}
