using System.Windows;

namespace RoadPlus
{
    /// <summary>
    /// The start: opens MainWindow.xaml.
    /// </summary>
    public partial class App : Application
    {
    }
}
