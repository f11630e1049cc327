using System.ComponentModel;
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
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The pages answer what their view models ask of the view.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = (VmMain)e.NewValue;
            vm.VmSearchAndTheme.VmEvent += Search.OnVmEvent;
            vm.VmDesign.VmEvent += Design.OnVmEvent;
            vm.VmExport.VmEvent += Export.OnVmEvent;
        }

        /// <summary>
        /// Saves the selected filter on closing when it can be edited, as switching filters does.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var design = ((VmMain)DataContext).VmDesign;
            if (design.SelectedFilter != null && design.IsEnabledFilter) design.SelectedFilter.Save();
            base.OnClosing(e);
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
