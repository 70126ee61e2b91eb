/*
 * A unit list view whose two time-span inputs, both starting at zero, and block-size selector each
 * refresh the list's ItemsSource binding; double-clicking a unit asks the host, through
 * RequestDateHandler, for that unit's From to To range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for AnalyseUnit.xaml
    /// </summary>
    public partial class AnalyseUnit : UserControl
    {
        public DateSetter.RequestDate RequestDateHandler { get; set; }

        public AnalyseUnit()
        {
            InitializeComponent();

            durationInput.Init(new TimeSpan(), UpdateList);
            refInput.Init(new TimeSpan(), UpdateList);
            // Block-size changes reach the same refresh as the other inputs through
            // blockInput_SelectionChanged.
            blockInput.SelectionChanged += blockInput_SelectionChanged;
        }

        public int BlockSize
        {
            get
            {
                int size;
                // Parses the selected item's displayed text, so an entry showing 24 gives 24,
                // while text that is not an integer falls back to 12.
                var content = ((ContentControl)(blockInput.Items[blockInput.SelectedIndex])).Content.ToString();
                if( !int.TryParse(content, out size))
                {
                    size = 12;
                }
                return size;
            }
        }

        private void UpdateList()
        {
            listUnit.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
        }

        void blockInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateList();
        }

        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selector = sender as Selector;
            if(selector != null)
            {
                var item = selector.SelectedItem as UnitData;
                if(item != null)
                {
                    RequestDateHandler(item.From, item.To);
                }
            }
        }
    }
}
