using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using XAMLIconStudio.Utilities;
using XAMLIconStudio.ViewModel;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// The design page of VmDesign: preview, layer settings, colours and colour filters. It
    /// answers the view model's requests for focus, text box contents and icon files.
    /// </summary>
    public partial class DesignPage : UserControl
    {
        /// <summary>
        /// Fills the background form list from the XAML files in the Forms folder beside the
        /// program; each item shows its own copy of the form and carries the FormItem as Tag.
        /// </summary>
        public DesignPage()
        {
            InitializeComponent();

            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Forms");
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(folder, "*.xaml").OrderBy(f => f))
            {
                FormItem form = new FormItem { Xaml = File.ReadAllText(file) };
                Viewbox box = form.Clone();
                box.Width = box.Height = 48;
                FormList.Items.Add(new ListBoxItem { Content = box, Tag = form, ToolTip = Path.GetFileNameWithoutExtension(file) });
            }
        }

        /// <summary>
        /// Focuses or reads a named text box, or lets the user pick an icon file for the overlay
        /// or the background (Value becomes the icon, or null when cancelled).
        /// </summary>
        internal void OnVmEvent(object sender, VmEventArgs e)
        {
            switch (e.Action)
            {
                case VmEventAction.SetFocusToTextBox:
                    if (FindName(e.Value as string) is TextBox focusBox)
                    {
                        // Waits until the box has been made visible by its binding.
                        Dispatcher.BeginInvoke((Action)(() => focusBox.Focus()));
                    }
                    break;
                case VmEventAction.GetTextFromTextBox:
                    e.Value = (FindName(e.Value as string) as TextBox)?.Text;
                    break;
                case VmEventAction.BrowseOverlaySymbol:
                case VmEventAction.BrowseBackgroundButton:
                    OpenFileDialog dialog = new OpenFileDialog { Filter = "XAML icons (*.xaml)|*.xaml" };
                    e.Value = dialog.ShowDialog(Window.GetWindow(this)) == true ? IconItemFileLoader.ParseIconItemFile(dialog.FileName) : null;
                    break;
            }
        }

        /// <summary>
        /// FontItem has no change notification, so the view model is told that the overlay font
        /// changed and the preview is built again.
        /// </summary>
        private void OnFontFamilyChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as VmDesign)?.Raise(VmDesign.OverlayTextFontPropertyName);
        }
    }
}
