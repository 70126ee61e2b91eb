using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for AnalyseCleaning.xaml
    /// </summary>
    public partial class AnalyseCleaning : UserControl
    {
        public DateSetter.RequestDate RequestDateHandler { get; set; }
        private bool showTemp;
        /// <summary>
        /// A plain property with no change notification, so the setter pushes every dependent
        /// control state itself.
        /// </summary>
        public bool ShowTemp
        {
            get
            {
                return showTemp;
            }
            set
            {
                showTemp = value;
                // update textboxes
                tempInput.IsEnabled = showTemp;
                // Only one limit field is editable at a time, matching the selected radio button.
                durationInput.IsEnabled = !showTemp;
                // sum only applicable for duration limit mode
                sumLabel.Visibility = showTemp ? Visibility.Hidden : Visibility.Visible;
                sumText.Visibility = showTemp ? Visibility.Hidden : Visibility.Visible;
                // alternative texts
                maxLabel.Text = showTemp? Properties.Resources.otTempMax : Properties.Resources.otDurationMax;
                minLabel.Text = showTemp ? Properties.Resources.otTempMin : Properties.Resources.otDurationMin;
                // refresh the IsChecked bindings of the radio buttons
                radioTemp.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
                radioDuration.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
            }
        }

        /// <summary>
        /// Temperature entered by operator as limit
        /// </summary>
        public double TempLimit
        {
            get { return tempInput.Value; }
        }
        /// <summary>
        /// Duration entered by operator as limit
        /// </summary>
        public TimeSpan TimeLimit
        {
            get { return durationInput.Value; }
        }
        public AnalyseCleaning()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because the setter uses the named
            // controls. It also comes before the DataContext is set, so the radio buttons read the
            // value once their binding has a source.
            ShowTemp = true;    // start case
            radioTemp.DataContext = this;   // for setting IsChecked bool
            radioDuration.DataContext = this;   // for setting IsChecked bool
            // Starts with a temperature limit of 100 and a zero duration. UpdateList is passed as
            // the callback, so the list is read again when a limit changes.
            tempInput.Init(100, UpdateList);
            durationInput.Init(new TimeSpan(0,0,0,0,0), UpdateList);
        }
        /// <summary>
        /// Update the content of the listview
        /// </summary>
        private void UpdateList()
        {
            // Makes the ItemsSource binding read its DataContext again, so the list shows what
            // that source gives for the current limits.
            listCleaning.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
        }
        /// <summary>
        /// Update the content of the list upon button check change
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            // Handles both radio buttons, since a change of mode also changes which limit applies.
            UpdateList();
        }

        /// <summary>
        /// Request the period of the cleaning that was clicked
        /// </summary>
        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Selector list = sender as Selector;
            if (list != null)
            {
                CleaningData data = list.SelectedItem as CleaningData;
                if (data != null)
                {
                    // Called without a null check, so the owner must set RequestDateHandler first.
                    RequestDateHandler(data.From, data.To);
                }
            }
        }
    }
}
