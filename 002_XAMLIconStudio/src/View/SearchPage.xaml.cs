using System.Windows.Controls;

namespace XAMLIconStudio.View
{
    public partial class SearchPage : UserControl
    {
        public SearchPage()
        {
            InitializeComponent();
        }
    }
}
