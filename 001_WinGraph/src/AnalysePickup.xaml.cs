/*
 * A pickup list view with a temperature limit input that starts at -10.0. Changing the limit
 * re-reads the list's ItemsSource binding, and double-clicking a pickup asks the host, through
 * RequestDateHandler, to show that pickup's time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for AnalysePickup.xaml
    /// </summary>
    public partial class AnalysePickup : UserControl
    {
        public DateSetter.RequestDate RequestDateHandler { get; set; }

        public AnalysePickup()
        {
            InitializeComponent();

            tempInput.Init(-10.0, UpdateList);
        }

        public double TempLimit
        {
            get
            {
                return tempInput.Value;
            }
        }

        private void UpdateList()
        {
            listPickup.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
        }

        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selector = sender as Selector;
            if (selector != null)
            {
                var item = selector.SelectedItem as PickupData;
                if (item != null)
                {
                    // RequestDateHandler has to be set by the host before this runs. The window
                    // asked for is the pickup time plus ten minutes, so a pickup at 08:00 gives
                    // 08:00 to 08:10.
                    RequestDateHandler(item.Date, item.Date.AddMinutes(10));
                }
            }
        }
    }
}
