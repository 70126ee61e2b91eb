/*
 * Code-behind for the cooling analysis panel. It switches between a high and a low temperature
 * threshold, each typed into its own input box. Whenever a threshold value or the radio choice
 * changes, it re-reads the cooling list's ItemsSource binding so the bound collection getter
 * filters again. Double-clicking a cooling row calls RequestDateHandler with that row's start and
 * end times.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WinGraph
{
    public partial class AnalyseCooling : UserControl
    {
        private bool showHigh;

        public DateSetter.RequestDate RequestDateHandler { get; set; }

        public bool ShowHigh
        {
            get { return showHigh; }
            set 
            {
                // Only the box for the active threshold is enabled, so the user can edit only the
                // value that TempLimit returns.
                showHigh = value;
                tempInputHigh.IsEnabled = showHigh;
                tempInputLow.IsEnabled = !showHigh;

                // The radio buttons bind to this property, and the class raises no change
                // notification. Pushing UpdateTarget is what makes them show a value set from
                // code, such as the one set in the constructor.
                this.radioHigh.GetBindingExpression(RadioButton.IsCheckedProperty).UpdateTarget();
                this.radioLow.GetBindingExpression(RadioButton.IsCheckedProperty).UpdateTarget();
            }
        }

        public double TempLimit
        {
            get
            {
                // Reads whichever box matches the current mode: the high box in high mode,
                // otherwise the low box.
                if (!showHigh)
                    return tempInputLow.Value;
                return tempInputHigh.Value;
            }
        }

        public AnalyseCooling()
        {
            InitializeComponent();

            ShowHigh = true;

            this.radioHigh.DataContext = this;
            this.radioLow.DataContext = this;

            // The high threshold starts at -10 and the low one at 15. Each box calls UpdateList
            // whenever its value changes.
            this.tempInputHigh.Init(-10, new CustomInputBox.DataChangedCallbackType(UpdateList));
            this.tempInputLow.Init(15, new CustomInputBox.DataChangedCallbackType(UpdateList));
        }

        private void UpdateList()
        {
            this.listCooling.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            UpdateList();
        }

        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a Selector with a CoolingData row selected triggers the date request; a click
            // on empty space does nothing.
            Selector listView = sender as Selector;
            if (listView != null)
            {
                CoolingData selectedItem = listView.SelectedItem as CoolingData;
                if (selectedItem != null)
                    this.RequestDateHandler(selectedItem.From, selectedItem.To);
            }
        }
    }
}
