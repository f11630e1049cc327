using System.Reflection;
using System.Windows;
using XAMLIconStudio.ViewModel;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The main window: the four pages of VmMain, its status and the About window.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var about = new VmAboutWindow
            {
                DialogTitle = "About XAMLIconStudio",
                VersionText = "Version " + Assembly.GetExecutingAssembly().GetName().Version
            };
            new AboutWindow { Owner = this, DataContext = about }.ShowDialog();
        }
    }
}
