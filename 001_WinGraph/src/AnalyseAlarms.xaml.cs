/*
 * Alarm list control: double-clicking a row that holds an AlarmData passes its From and To to
 * RequestDateHandler, and any other sender or selection is ignored.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for AnalyseAlarms.xaml
    /// </summary>
    public partial class AnalyseAlarms : UserControl
    {
        public DateSetter.RequestDate RequestDateHandler { get; set; }

        public AnalyseAlarms()
        {
            InitializeComponent();
        }

        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Selector list = sender as Selector;
            if (list != null)
            {
                AlarmData data = list.SelectedItem as AlarmData;
                if (data != null)
                {
                    // The delegate is invoked without a null check, so the owner must assign
                    // RequestDateHandler before the list can be double-clicked.
                    RequestDateHandler(data.From, data.To);
                }
            }
        }
    }
}
