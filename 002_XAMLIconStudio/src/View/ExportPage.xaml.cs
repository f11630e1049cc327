using System.Windows.Controls;

namespace XAMLIconStudio.View
{
    public partial class ExportPage : UserControl
    {
        public ExportPage()
        {
            InitializeComponent();
        }
    }
}
