using System.Windows;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The About window: version, licence details and the support website of VmAboutWindow.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
