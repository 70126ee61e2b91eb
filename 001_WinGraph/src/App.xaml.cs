using System.Windows;
using WinGraph.Properties;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
