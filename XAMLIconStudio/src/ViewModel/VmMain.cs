using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using XAMLIconStudio.Utilities;
using XAMLStudioControls.Config;

namespace XAMLIconStudio.ViewModel
{
    /// <summary>
    /// View model of the main window. It holds the four pages in order (search and theme, icon
    /// selection, design, export) and hands the icons on from page to page.
    /// </summary>
    public class VmMain : VmBase
    {
        public const string IsBusyPropertyName = "IsBusy";
        public const string StatusInfoPropertyName = "StatusInfo";
        public const string SelectedPageIndexPropertyName = "SelectedPageIndex";
        public const string SearchTextPropertyName = "SearchText";
        public const string SelectedThemePropertyName = "SelectedTheme";

        private bool _isBusy;
        private string _statusInfo;
        private int _selectedPageIndex;
        private string _searchText;
        private string _selectedTheme;

        /// <summary>
        /// Creates the pages with the state they start from, then loads the styles.
        /// </summary>
        public VmMain()
        {
            VmSearchAndTheme = new VmSearchAndTheme { VmMain = this };
            VmIconSelection = new VmIconSelection();
            VmDesign = new VmDesign();
            VmExport = new VmExport { VmMain = this };
            VmExport.SelectedFormatType = VmExport.FormatTypes[0];
            VmDesign.SetFilter(Names.DefaultFilterName);
            VmSearchAndTheme.Loading = false;
        }

        public VmSearchAndTheme VmSearchAndTheme { get; }

        public VmIconSelection VmIconSelection { get; }

        public VmDesign VmDesign { get; }

        public VmExport VmExport { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                RaisePropertyChanging(IsBusyPropertyName);
                _isBusy = value;
                RaisePropertyChanged(IsBusyPropertyName);
            }
        }

        public string StatusInfo
        {
            get { return _statusInfo; }
            set
            {
                if (_statusInfo == value) return;
                RaisePropertyChanging(StatusInfoPropertyName);
                _statusInfo = value;
                RaisePropertyChanged(StatusInfoPropertyName);
            }
        }

        /// <summary>
        /// The page shown. Going to the design or the export page hands them the icons of the
        /// icon selection, whose IsSelected flags they read.
        /// </summary>
        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set
            {
                if (_selectedPageIndex == value) return;
                RaisePropertyChanging(SelectedPageIndexPropertyName);
                _selectedPageIndex = value;
                RaisePropertyChanged(SelectedPageIndexPropertyName);
                if (value == 2) VmDesign.Items = VmIconSelection.Items.ToList();
                if (value != 3) return;
                VmExport.Items = VmIconSelection.Items.ToList();
                VmExport.NotifyPropertyChanged("SelectedItems");
            }
        }

        /// <summary>
        /// The text the Search button looks for in the icon names.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText == value) return;
                RaisePropertyChanging(SearchTextPropertyName);
                _searchText = value;
                RaisePropertyChanged(SearchTextPropertyName);
            }
        }

        /// <summary>
        /// The theme folder selected on the search page.
        /// </summary>
        public string SelectedTheme
        {
            get { return _selectedTheme; }
            set
            {
                if (_selectedTheme == value) return;
                RaisePropertyChanging(SelectedThemePropertyName);
                _selectedTheme = value;
                RaisePropertyChanged(SelectedThemePropertyName);
            }
        }

        /// <summary>
        /// Goes on from the search page to the icon selection with the icons found. search is true
        /// for the Search button, which looks for SearchText in every theme of the selected style,
        /// and false for a double-click on a theme, which takes all icons of SelectedTheme.
        /// </summary>
        public void GoOn(bool search)
        {
            var themes = search ? VmSearchAndTheme.Items.ToList() : new List<string> { SelectedTheme };
            var icons = themes.Where(t => t != null)
                              .SelectMany(t => IconItemFileLoader.GetIconItemFiles(t, search ? SearchText ?? string.Empty : "*"))
                              .ToList();
            VmIconSelection.OnItemsSourceChanged(icons, EventArgs.Empty);
            CollectionViewSource.GetDefaultView(VmIconSelection.Items).Refresh();
            StatusInfo = string.Format(Properties.Resources.StatusIconsFound, icons.Count);
            SelectedPageIndex = 1;
        }
    }
}
