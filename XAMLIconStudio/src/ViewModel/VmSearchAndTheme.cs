/*
 * Fills two bound collections for a style and category panel: Styles gets style files from
 * LocalDirectory and then from XamlDirectory, and picking a style fills Items with the directory
 * names beside it. Both loads run on a background task that hands every collection change back,
 * one synchronous Invoke at a time, to the dispatcher captured when the load started. Each load
 * takes a number, and its UI actions do nothing once a newer load has started. Nothing loads while
 * Loading is true; setting it to false starts the first style load. The commands pass search and
 * browse requests on to VmMain or out through VmEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using XAMLIconStudio.Utilities;

namespace XAMLIconStudio.ViewModel {
    public class VmSearchAndTheme : VmBase {
        /// <summary>
        /// Shared by all instances; both loads log caught exceptions here instead of passing them
        /// on.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(VmSearchAndTheme));

        private readonly ObservableCollection<IconItem> mStyles = new ObservableCollection<IconItem>();
        private readonly ObservableCollection<string> mItems = new ObservableCollection<string>();

        /// <summary>
        /// Set from outside; the search and double-click commands call GoOn on it, so it must be
        /// assigned before either runs.
        /// </summary>
        public VmMain VmMain { get; set; }

        public const string XamlDirectoryPropertyName = "XamlDirectory";
        
        private string _xamlDirectory;
        
        public string XamlDirectory {
            get {
                return _xamlDirectory;
            }
            set {
                RaisePropertyChanging(XamlDirectoryPropertyName);
                _xamlDirectory = value;
                RaisePropertyChanged(XamlDirectoryPropertyName);

                // There is no equality check, so assigning the same path again still reloads
                // styles once loading is enabled.
                if (Loading) return;
                LoadStyles();
            }
        }

        public const string LocalDirectoryPropertyName = "LocalDirectory";
        
        private string _localDirectory;
        
        public string LocalDirectory {
            get {
                if (string.IsNullOrEmpty(_localDirectory)) {
                    // Read lazily: the first read with no value set builds the path under common
                    // application data and creates the folder, so even a plain read can touch the
                    // disk.
                    _localDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IcoMoon");
                    if (!Directory.Exists(_localDirectory)) {
                        Directory.CreateDirectory(_localDirectory);
                    }
                }
                return _localDirectory;
            }
            set {
                // The same path returns early, so no events are raised and no reload starts.
                if (_localDirectory == value) return;
                RaisePropertyChanging(LocalDirectoryPropertyName);
                _localDirectory = value;
                if (!Directory.Exists(_localDirectory)) {
                    Directory.CreateDirectory(_localDirectory);
                }
                // Runs before PropertyChanged is raised, but LoadStyles only starts a background
                // task, so the new store's styles arrive later.
                LoadStyles();
                RaisePropertyChanged(LocalDirectoryPropertyName);
            }
        }

        public const string StylesPropertyName = "Styles";

        public ObservableCollection<IconItem> Styles {
            get {
                return mStyles;
            }
        }

        public const string ItemsPropertyName = "Items";

        public ObservableCollection<string> Items {
            get {
                return mItems;
            }
        }

        public const string SelectedStylePropertyName = "SelectedStyle";
        
        private IconItem _selectedStyle;
        
        public IconItem SelectedStyle {
            get {
                return _selectedStyle;
            }
            set {
                if (_selectedStyle == value) return;
                RaisePropertyChanging(SelectedStylePropertyName);
                _selectedStyle = value;
                RaisePropertyChanged(SelectedStylePropertyName);
            }
        }

        /// <summary>
        /// Each read builds a new command; it asks VmMain to go on in search mode.
        /// </summary>
        public ICommand ClickButtonSearch {
            get {
                return new RelayCommand(() => {
                    VmMain.GoOn(true);
                });
            }
        }

        public ICommand CategoryDoubleClick {
            get {
                return new RelayCommand<MouseButtonEventArgs>(e => {
                    // Double-clicks on a scroll bar, or whose mouse target type name contains
                    // "Presenter" or "Border", are ignored; any other double-click goes on without
                    // search.
                    var controlType=e.OriginalSource.GetType().FullName;
                    var targetType = e.MouseDevice.Target.GetType().FullName;
                    if (controlType.Contains("ScrollBar")) {
                        return;
                    }
                    if (targetType.Contains("Presenter") || targetType.Contains("Border")) {
                        return;
                    }
                    VmMain.GoOn(search: false);
                });
            }
        }

        public ICommand StyleListSelectionChanged {
            get {
                return new RelayCommand<SelectionChangedEventArgs>(e => {
                    var addedItems = e.AddedItems;
                    // A selection change that adds nothing, such as clearing the selection, leaves
                    // the current style and items as they are.
                    if(addedItems.Count==0)return;
                    var iconItem = addedItems[0] as IconItem;
                    SelectedStyle = iconItem;
                    // The picked style is selected again at the next start.
                    XAMLIconStudio.Properties.Settings.Default.ThemeSelectedStyle = iconItem.Path;
                    XAMLIconStudio.Properties.Settings.Default.Save();
                    if (e.RemovedItems != null) {
                        if (e.RemovedItems.Count > 0) {
                            // Each removed item is cast to IconItem, and its IsSelected flag is
                            // cleared so the deselected style no longer shows as selected.
                            foreach (IconItem i in e.RemovedItems) {
                                i.IsSelected = false;
                            }
                        }
                    }
                    // Runs after SelectedStyle is updated, because LoadItems reads that style's
                    // path.
                    LoadItems();
                });
            }
        }

        /// <summary>
        /// Only clears IsSelected on deselected items; it does not change SelectedStyle or reload
        /// anything.
        /// </summary>
        public ICommand ThemeListSelectionChanged {
            get {
                return new RelayCommand<SelectionChangedEventArgs>(e => {
                    if (e.RemovedItems != null) {
                        if (e.RemovedItems.Count > 0) {
                            foreach (IconItem i in e.RemovedItems) {
                                i.IsSelected = false;
                            }
                        }
                    }
                });
            }
        }

        public ICommand ClickButtonBrowseFolder {
            get {
                return new RelayCommand(() => {
                    // The handler gets the current folder in Value and may replace it with a
                    // chosen path; a null Value leaves XamlDirectory unchanged.
                    var ea = new VmEventArgs(VmEventAction.BrowseFolder);
                    ea.Value = this.XamlDirectory;
                    OnVmEvent(ea);
                    if (ea.Value != null) {
                        var localDir = ea.Value as string;
                        localDir = IconItemFileLoader.MutateSvgDirectory(localDir);
                        // The setter then starts a style reload from the new folder.
                        XamlDirectory = localDir;
                    }
                });
            }
        }

        /// <summary>
        /// Starts as true, so no style or item load runs until Loading is set to false.
        /// </summary>
        private bool _loading = true;

        /// <summary>
        /// Numbers of the latest style and item loads; an older load's UI actions do nothing.
        /// </summary>
        private int _stylesLoad, _itemsLoad;

        /// <summary>
        /// Setting true only blocks later loads and does not stop a running one; each assignment of
        /// false starts a new style load.
        /// </summary>
        public bool Loading {
            get { return _loading; }
            set {
                _loading = value;
                if (!_loading) {
                    LoadStyles();
                }
            }
        }

        public void LoadStyles() {
            if (Loading) {
                return;
            }

            // Captures the calling thread's dispatcher, so this must be called on the UI thread
            // for the collection changes to land there.
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            // Example: two quick calls take numbers 1 and 2; from then on each UI action of load 1
            // sees _stylesLoad at 2 and returns.
            var load = ++_stylesLoad;

            Task.Factory.StartNew(
                () => {
                    try {
                
                        // Invoke blocks until the clear is done, so no style of this load is added
                        // before the old list is emptied.
                        uiDispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>{
                                if (load != _stylesLoad) return;
                                OnVmEvent(new VmEventArgs(VmEventAction.InitialLoading, true));
                                mItems.Clear();
                                mStyles.Clear();
                            })
                        );

                        // The first added style ends the loading state, so the list shows before
                        // every file has been read.
                        bool getItemFirst = true;

                        // The files are found on the background thread, and only the adds run on
                        // the dispatcher.
                        foreach (var iconItem in IconItemFileLoader.GetIconItemFiles(LocalDirectory)) {
                                uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                                    if (load != _stylesLoad) return;
                                    this.Styles.Add(iconItem);
                                    if (getItemFirst) {
                                        getItemFirst = false;
                                        OnVmEvent(new VmEventArgs(VmEventAction.InitialLoading, false));
                                    }
                                })
                            );
                        }

                        // XamlDirectory is searched only when it is set and exists; otherwise only
                        // the local styles are listed.
                        if(!string.IsNullOrEmpty(this.XamlDirectory) && Directory.Exists(this.XamlDirectory))
                        {
                        // Set inside the synchronous Invoke, so it is reliable after the loop; in
                        // a superseded load it stays false and the deeper pass adds nothing
                        // either.
                        bool isAddIcon = false;

                        foreach (var iconItem in IconItemFileLoader.GetIconItemFiles(this.XamlDirectory)) {
                            uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                                if (load != _stylesLoad) return;
                                this.Styles.Add(iconItem);
                                isAddIcon = true;
                            })
                            );
                        }
                        if (!isAddIcon) {
                            // Subdirectories are searched only when the top level of XamlDirectory
                            // gave no styles.
                            foreach (var iconItem in IconItemFileLoader.GetIconItemFiles(this.XamlDirectory, huntSubDirectories: true)) {
                                uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                                    if (load != _stylesLoad) return;
                                    this.Styles.Add(iconItem);
                                })
                                );
                            }
                        }
                        }

                        uiDispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(() => {
                            // Asks the view to select the style path saved when a style was last
                            // picked.
                            OnVmEvent(new VmEventArgs(VmEventAction.SelectStyle, XAMLIconStudio.Properties.Settings.Default.ThemeSelectedStyle));
                        })
                        );
                    } catch (Exception exc) {
                        // Errors are logged, not passed on, and the finally block still ends the
                        // loading state.
                        logger.Error("", exc);
                    }finally{
                        uiDispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(() => {
                            OnVmEvent(new VmEventArgs(VmEventAction.InitialLoading, false));
                        })
                        );
                    }
                });
        }

        /// <summary>
        /// Follows the same pattern as LoadStyles with its own counter, so a new item load
        /// supersedes only older item loads.
        /// </summary>
        public void LoadItems() {

            if (Loading) {
                return;
            }

            var uiDispatcher = Dispatcher.CurrentDispatcher;
            var load = ++_itemsLoad;

            Task.Factory.StartNew(
                () =>{
                    try {
                        uiDispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() => { 
                                if (load != _itemsLoad) return;
                                OnVmEvent(new VmEventArgs(VmEventAction.InitialLoading,true));
                                this.Items.Clear();
                            })
                        );

                        // Example: a style at C:\Icons\Set\a.xaml gives C:\Icons\Set. A null
                        // SelectedStyle throws here, and the exception is logged by the catch
                        // below.
                        var currentStyle = Path.GetDirectoryName(SelectedStyle.Path);

                        // The check is an exact string match, so a different letter case or a
                        // trailing separator counts as a different folder; then the directory is
                        // replaced by Extension.GetParentDirectory called with 1.
                        if (string.IsNullOrEmpty(this.XamlDirectory) || currentStyle != this.XamlDirectory) {
                            currentStyle = Extension.GetParentDirectory(1,currentStyle);
                        }

                        bool getItemFirst = true;
                        // Each directory name is added as a plain string, and the first one ends
                        // the loading state.
                        foreach (var s in IconItemFileLoader.GetIconItemDirectories(currentStyle)) {
                            uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                                if (load != _itemsLoad) return;
                                this.Items.Add(s);
                                if (getItemFirst) {
                                    getItemFirst = false;
                                    OnVmEvent(new VmEventArgs(VmEventAction.InitialLoading, false));
                                }
                            })
                            );
                        }
                    } catch (Exception exc) {
                        logger.Error("", exc);
                    }finally  {
                        // Runs even after an error or a superseded load, so the loading state
                        // always ends.
                        uiDispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() => {
                                OnVmEvent(new VmEventArgs(VmEventAction.InitialLoading, false));
                            })
                        );
                    }
                }
                    );
        }
    }
}
