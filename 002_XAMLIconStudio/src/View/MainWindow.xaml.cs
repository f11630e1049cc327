using System.Windows;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The main window: the four pages of VmMain.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
