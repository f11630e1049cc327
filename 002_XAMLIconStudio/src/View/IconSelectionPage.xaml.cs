using System.Windows.Controls;

namespace XAMLIconStudio.View
{
    public partial class IconSelectionPage : UserControl
    {
        public IconSelectionPage()
        {
            InitializeComponent();
        }
    }
}
