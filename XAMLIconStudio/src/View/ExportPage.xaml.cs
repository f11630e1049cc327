using System.Windows;
using System.Windows.Controls;
using XAMLIconStudio.ViewModel;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The export page: format settings, export folder, size and a preview of the selected icons.
    /// It answers the folder browse request of its VmExport.
    /// </summary>
    public partial class ExportPage : UserControl
    {
        public ExportPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BrowseFolder: lets the user pick a folder, starting at the one passed in Value. Value
        /// becomes the chosen folder, or null when the dialog is cancelled.
        /// </summary>
        internal void OnVmEvent(object sender, VmEventArgs args)
        {
            if (args.Action != VmEventAction.BrowseFolder)
            {
                return;
            }
            SearchPage.BrowseFolder(args);
        }
    }
}
