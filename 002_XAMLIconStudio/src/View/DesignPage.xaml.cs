using System.Windows.Controls;

namespace XAMLIconStudio.View
{
    public partial class DesignPage : UserControl
    {
        public DesignPage()
        {
            InitializeComponent();
        }
    }
}
