/*
 * Collects print choices for a given graph control and passes them to its Print method. The
 * options button opens the control's print options dialog and prints at once only when that
 * returns true, while cancel just closes the window.
 */
using System.Windows;

namespace WinGraph
{
    public partial class PrintWindow : Window
    {
        private GraphControl graphControl;

        /// <summary>
        /// Constructs a window for printing the graph
        /// </summary>
        /// <param name="graphControl">Graph control that is to be printed</param>
        public PrintWindow(GraphControl graphControl)
        {
            InitializeComponent();
            this.graphControl = graphControl;
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // Each checkbox value goes to Print as a separate flag in this fixed order.
            graphControl.Print(printGraph.IsChecked.Value, printAlarms.IsChecked.Value,
                               printPickup.IsChecked.Value, printCooling.IsChecked.Value,
                               printCleaning.IsChecked.Value, printUnit.IsChecked.Value,
                               printStops.IsChecked.Value);
            this.Close();
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            bool? opts = graphControl.ShowPrintOptions();
            if (opts.HasValue && opts.Value)
            {
                // The null event argument is never read by the handler.
                PrintButton_Click(this, null);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
