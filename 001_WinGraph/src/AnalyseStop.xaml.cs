/*
 * A stop list view with three numeric inputs, started at 10, 600 and 0, each of which refreshes
 * the list's ItemsSource binding when changed; double-clicking a stop asks the host, through
 * RequestDateHandler, for that stop's From to To range.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for AnalyseStop.xaml
    /// </summary>
    public partial class AnalyseStop : UserControl
    {
        public DateSetter.RequestDate RequestDateHandler { get; set; }

        public AnalyseStop()
        {
            InitializeComponent();

            coolCleanInput.Init(10, UpdateList);
            cleanCoolInput.Init(600, UpdateList);
            coolInput.Init(0, UpdateList);
        }

        private void UpdateList()
        {
            // UpdateTarget pulls the bound source again, so the list reflects the new input
            // values.
            listStop.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
        }

        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selector = sender as Selector;
            if (selector != null)
            {
                var item = selector.SelectedItem as StopData;
                if (item != null)
                {
                    RequestDateHandler(item.From, item.To);
                }
            }
        }
    }
}
