using System.Windows;
using System.Windows.Controls;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for NetworkProgress.xaml
    /// </summary>
    public partial class NetworkProgress : Window
    {
        public NetworkProgress()
        {
            InitializeComponent();
            // The progress bar and the event list start empty each time the window is opened.
            SetProgress(0);
            eventList.Items.Clear();
        }

        /// <summary>
        /// Adds an event line in the event list and resets the progress bar
        /// </summary>
        /// <param name="eventText">Event text description</param>
        public void AddEvent(string eventText)
        {
            eventList.Items.Add(eventText);
            // Each new event starts its own progress from zero.
            SetProgress(0);
        }
        
        /// <summary>
        /// Sets progress bar value
        /// </summary>
        /// <param name="percent">Progress percentage</param>
        public void SetProgress(int percent)
        {
            eventProgress.Value = percent;
        }

        /// <summary>
        /// Cancel button handler. Cancels the network operation.
        /// </summary>
        /// <param name="sender">event raiser</param>
        /// <param name="e">event parameters</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // This only asks the connection to abort and leaves the window open.
            TankConnection.Instance.AbortNetworkOperation();
        }
    }
}
