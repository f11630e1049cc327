using System.Linq;
using System.Windows;
using System.Windows.Controls;
using XAMLIconStudio.ViewModel;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The search page: styles, their themes and the search text. Answers the folder dialog,
    /// loading and style selection requests of its VmSearchAndTheme.
    /// </summary>
    public partial class SearchPage : UserControl
    {
        public SearchPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Answers the requests of the view model.
        /// </summary>
        internal void OnVmEvent(object sender, VmEventArgs args)
        {
            switch (args.Action)
            {
                case VmEventAction.BrowseFolder:
                    BrowseFolder(args);
                    break;
                case VmEventAction.InitialLoading:
                    loadingIndicator.Visibility = args.Value is bool && (bool)args.Value ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case VmEventAction.SelectStyle:
                    SelectStyle(sender as VmSearchAndTheme, args.Value as string);
                    break;
            }
        }

        /// <summary>
        /// Lets the user pick a folder, starting at the one in Value. Value becomes the picked
        /// folder, or null when the dialog is cancelled.
        /// </summary>
        internal static void BrowseFolder(VmEventArgs args)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var current = args.Value as string;
                if (!string.IsNullOrEmpty(current))
                {
                    dialog.SelectedPath = current;
                }
                args.Value = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Selects the style with the given path in the styles list, if there is one.
        /// </summary>
        private void SelectStyle(VmSearchAndTheme vm, string path)
        {
            if (vm == null || string.IsNullOrEmpty(path))
            {
                return;
            }
            var style = vm.Styles.FirstOrDefault(s => s.Path == path);
            if (style != null)
            {
                stylesList.SelectedItem = style;
            }
        }
    }
}
