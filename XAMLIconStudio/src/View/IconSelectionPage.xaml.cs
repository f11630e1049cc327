using System.Windows.Controls;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The icon selection page: the icons found, of which the user selects those to go on with.
    /// </summary>
    public partial class IconSelectionPage : UserControl
    {
        public IconSelectionPage()
        {
            InitializeComponent();
        }
    }
}
