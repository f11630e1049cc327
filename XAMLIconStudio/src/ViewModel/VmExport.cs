/*
 * Holds the export dialog's state as change-notifying properties: per-format settings for PNG,
 * BMP, JPG, GIF, ICO and XAML, the icon items and which are selected, and the output directory,
 * file prefix and symbol size. Choosing a format through SelectedFormatType hides every settings
 * panel, shows the one for that format, and re-raises the derived properties IconBackgroundColor,
 * IsExportSizeSettingVisible and IsxNameVisibility. IconBackgroundColor is worked out on each read
 * from the selected format and, for BMP, may fall back to the design view model's background.
 * VmMain must be assigned before ExportDirectory, ExportFilePrefix, SymbolSize or
 * SelectedFormatType are set, because those setters write VmMain.StatusInfo first. The SaveAs
 * command raises a BrowseFolder event and takes back the folder the handler chose.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using XAMLIconStudio.Properties;
using XAMLIconStudio.ViewModel.Items;
using XAMLStudioControls.Items;
using XAMLStudioControls.Enums;
using XAMLIconStudio.ViewModel.Enums;
using GalaSoft.MvvmLight.Command;

namespace XAMLIconStudio.ViewModel
{
    public partial class VmExport : VmBase
    {
		/// <summary>
		/// Names passed to RaisePropertyChanging and RaisePropertyChanged; each string must match
		/// its property name exactly or bound controls will not refresh.
		/// </summary>
		public const string BMPDPIXPropertyName = "BMPDPIX";
		public const string BMPSmoothingPropertyName = "BMPSmoothing";
		public const string BMPColorModelItemPropertyName = "BMPColorModelItem";
		public const string BMPSelectedColorPropertyName = "BMPSelectedColor";
		public const string BMPSettingsVisibilityPropertyName = "BMPSettingsVisibility";
		public const string GIFDPIXPropertyName = "GIFDPIX";
		public const string GIFSmoothingPropertyName = "GIFSmoothing";
		public const string GIFColorPixelItemPropertyName = "GIFColorPixelItem";
		public const string GIFColorPaletteItemPropertyName = "GIFColorPaletteItem";
		public const string GIFIsToOptimizeForBackgroundPropertyName = "GIFIsToOptimizeForBackground";
		public const string GIFSelectedColorPropertyName = "GIFSelectedColor";
		public const string GIFSettingsVisibilityPropertyName = "GIFSettingsVisibility";
		public const string ICOSettingsVisibilityPropertyName = "ICOSettingsVisibility";
		public const string JPGDPIXPropertyName = "JPGDPIX";
		public const string JPGSmoothingPropertyName = "JPGSmoothing";
		public const string JPGInterlacedPropertyName = "JPGInterlaced";
		public const string JPGQualityPropertyName = "JPGQuality";
		public const string JPGColorModelItemPropertyName = "JPGColorModelItem";
		public const string JPGSelectedColorPropertyName = "JPGSelectedColor";
		public const string JPGSettingsVisibilityPropertyName = "JPGSettingsVisibility";
		public const string PNGDPIXPropertyName = "PNGDPIX";
		public const string PNGSmoothingPropertyName = "PNGSmoothing";
		public const string PNGInterlacedPropertyName = "PNGInterlaced";
		public const string PNGSelectedOsPropertyName = "PNGSelectedOs";
		public const string PNGSelectedIconCategoryPropertyName = "PNGSelectedIconCategory";
		public const string PNGSettingsVisibilityPropertyName = "PNGSettingsVisibility";
		public const string XAMLSettingsVisibilityPropertyName = "XAMLSettingsVisibility";
		public const string XamlExportTargetPropertyName = "XamlExportTarget";
		public const string XAMLChangeForegroundPropertyName = "XAMLChangeForeground";
		public const string XAMLSelectedForegroundPropertyName = "XAMLSelectedForeground";
		public const string XAMLChangeBackgroundPropertyName = "XAMLChangeBackground";
		public const string XAMLSelectedBackgroundPropertyName = "XAMLSelectedBackground";
		public const string ItemsPropertyName = "Items";
		private const string SelectedItemsPropertyName = "SelectedItems";
		public const string IconBackgroundColorPropertyName = "IconBackgroundColor";
		public const string SymbolCountPropertyName = "SymbolCount";
		public const string ExportDirectoryPropertyName = "ExportDirectory";
		public const string ExportFilePrefixPropertyName = "ExportFilePrefix";
		public const string SymbolSizePropertyName = "SymbolSize";
		public const string FormatTypesPropertyName = "FormatTypes";
		public const string SelectedFormatTypePropertyName = "SelectedFormatType";

		#region private fields
		/// <summary>
		/// Every bitmap format starts at 96 DPI; each format keeps its own value, so changing one
		/// leaves the others as they are.
		/// </summary>
		private int _bmpdpix = 96;
        private bool _bmpSmoothing;
        private ColorModelItem _bmpColorModelItem;
        private Color _bmpSelectedColor;
        /// <summary>
        /// Every settings panel starts hidden; the SelectedFormatType setter is the only code here
        /// that makes one visible.
        /// </summary>
        private Visibility _bmpsettingsVisibility = Visibility.Hidden;
        private int _gifdpix = 96; 
        private bool _gifSmoothing = false;
        private ColorPixelItem _gifcolorPixelItem = ColorPixelItem.Default;
        private ColorPaletteItem _gifcolorPaletteItem = ColorPaletteItem.Default;
        private bool _gifIsToOptimizeForBackground;
        private Color _gifSelectedColor;
        private Visibility _gifsettingsVisibility = Visibility.Hidden;
        private Visibility _icosettingsVisibility = Visibility.Hidden;
        private int _jpgdpix = 96;
        private bool _jpgSmoothing;
        private bool _jpgInterlaced;
        /// <summary>
        /// JPG quality starts at 1 and is stored as given, with no range check in this class.
        /// </summary>
        private int _jpgQuality = 1;
        private ColorModelItem _jpgColorModelItem;
        private Color _jpgSelectedColor;
        private Visibility _jpgsettingsVisibility = Visibility.Hidden;
        private int _pngdpix = 96;
        private bool _pngSmoothing;
        private bool _pngInterlaced;
        private OS _pngSelectedOs;
        private IconCategory _pngSelectedIconCategory;
        private Visibility _pngsettingsVisibility = Visibility.Hidden;
        private XamlExportTarget _xamlExportTarget;
        private bool _xamlChangeForeground;
        private Visibility _xamlsettingsVisibility = Visibility.Hidden;
        private Color _xamlSelectedForeground;
        private bool _xamlChangeBackground;
        private Color _xamlSelectedBackground;
        /// <summary>
        /// Left null until first read; the Items getter creates it then.
        /// </summary>
        private List<IconItem> _items;
        private int _symbolCount;
        private string _exportDirectory;
        private string _exportFilePrefix;
        /// <summary>
        /// Default export size of 16 for SymbolSize.
        /// </summary>
        private double _symbolSize = 16;
        /// <summary>
        /// Built lazily by the FormatTypes getter, so the default list exists only after the first
        /// read.
        /// </summary>
        private List<ExportFormatItem> _exportFormatItems;
        private ExportFormatItem _selectedFormatType;
        /// <summary>
        /// Owning main view model, reached for StatusInfo and for the design view's background; it
        /// is not created here and must be assigned from outside.
        /// </summary>
        private VmMain _vmMain;
        #endregion

        #region public properties
        /// <summary>
        /// Each simple setter here follows one pattern: return early when the value is unchanged,
        /// otherwise raise changing, store, then raise changed, so reassigning the same value
        /// notifies nobody.
        /// </summary>
        public int BMPDPIX
		{
			get { return _bmpdpix; }
			set
			{
				if (_bmpdpix == value) return;

				RaisePropertyChanging(BMPDPIXPropertyName);
				_bmpdpix = value;
				RaisePropertyChanged(BMPDPIXPropertyName);
			}
		}
        public bool BMPSmoothing
		{
			get { return _bmpSmoothing; }
			set
			{
				if (_bmpSmoothing == value) return;

				RaisePropertyChanging(BMPSmoothingPropertyName);
				_bmpSmoothing = value;
				RaisePropertyChanged(BMPSmoothingPropertyName);
			}
		}
        public ColorModelItem BMPColorModelItem
		{
			get { return _bmpColorModelItem; }
			set
			{
				if (_bmpColorModelItem == value) return;

				RaisePropertyChanging(BMPColorModelItemPropertyName);
				_bmpColorModelItem = value;
				RaisePropertyChanged(BMPColorModelItemPropertyName);
			}
		}
        /// <summary>
        /// Also raises IconBackgroundColor, because GetBackgroundColor reads this color when BMP is
        /// the selected format.
        /// </summary>
        public Color BMPSelectedColor
		{
			get { return _bmpSelectedColor; }
			set
			{
				if (_bmpSelectedColor == value) return;

				RaisePropertyChanging(BMPSelectedColorPropertyName);
				_bmpSelectedColor = value;
				RaisePropertyChanged(BMPSelectedColorPropertyName);
				RaisePropertyChanged(IconBackgroundColorPropertyName);
			}
		}
        /// <summary>
        /// Normally driven by the SelectedFormatType setter rather than by the view, which keeps
        /// only one format's panel visible.
        /// </summary>
        public Visibility BMPSettingsVisibility
		{
			get { return _bmpsettingsVisibility; }
			set
			{
				if (_bmpsettingsVisibility == value) return;

				RaisePropertyChanging(BMPSettingsVisibilityPropertyName);
				_bmpsettingsVisibility = value;
				RaisePropertyChanged(BMPSettingsVisibilityPropertyName);
			}
		}

        public int GIFDPIX
		{
			get { return _gifdpix; }
			set
			{
				if (_gifdpix == value) return;

				RaisePropertyChanging(GIFDPIXPropertyName);
				_gifdpix = value;
				RaisePropertyChanged(GIFDPIXPropertyName);
			}
		}
        public bool GIFSmoothing
		{
			get { return _gifSmoothing; }
			set
			{
				if (_gifSmoothing == value) return;

				RaisePropertyChanging(GIFSmoothingPropertyName);
				_gifSmoothing = value;
				RaisePropertyChanged(GIFSmoothingPropertyName);
			}
		}
        public ColorPixelItem GIFColorPixelItem
		{
			get { return _gifcolorPixelItem; }
			set
			{
				if (_gifcolorPixelItem == value) return;

				RaisePropertyChanging(GIFColorPixelItemPropertyName);
				_gifcolorPixelItem = value;
				RaisePropertyChanged(GIFColorPixelItemPropertyName);
			}
		}
        public ColorPaletteItem GIFColorPaletteItem
		{
			get { return _gifcolorPaletteItem; }
			set
			{
				if (_gifcolorPaletteItem == value) return;

				RaisePropertyChanging(GIFColorPaletteItemPropertyName);
				_gifcolorPaletteItem = value;
				RaisePropertyChanged(GIFColorPaletteItemPropertyName);
			}
		}
        public bool GIFIsToOptimizeForBackground
		{
			get { return _gifIsToOptimizeForBackground; }
			set
			{
				if (_gifIsToOptimizeForBackground == value) return;

				RaisePropertyChanging(GIFIsToOptimizeForBackgroundPropertyName);
				_gifIsToOptimizeForBackground = value;
				RaisePropertyChanged(GIFIsToOptimizeForBackgroundPropertyName);
			}
		}
        /// <summary>
        /// Unlike the BMP and JPG colors this does not raise IconBackgroundColor, since
        /// GetBackgroundColor returns transparent for GIF whatever this holds.
        /// </summary>
        public Color GIFSelectedColor
		{
			get { return _gifSelectedColor; }
			set
			{
				if (_gifSelectedColor == value) return;

				RaisePropertyChanging(GIFSelectedColorPropertyName);
				_gifSelectedColor = value;
				RaisePropertyChanged(GIFSelectedColorPropertyName);
			}
		}
        public Visibility GIFSettingsVisibility
		{
			get { return _gifsettingsVisibility; }
			set
			{
				if (_gifsettingsVisibility == value) return;

				RaisePropertyChanging(GIFSettingsVisibilityPropertyName);
				_gifsettingsVisibility = value;
				RaisePropertyChanged(GIFSettingsVisibilityPropertyName);
			}
		}

		public Visibility ICOSettingsVisibility
		{
			get { return _icosettingsVisibility; }
			set
			{
				if (_icosettingsVisibility == value) return;

				RaisePropertyChanging(ICOSettingsVisibilityPropertyName);
				_icosettingsVisibility = value;
				RaisePropertyChanged(ICOSettingsVisibilityPropertyName);
			}
		}

        public int JPGDPIX
		{
			get { return _jpgdpix; }
			set
			{
				if (_jpgdpix == value) return;

				RaisePropertyChanging(JPGDPIXPropertyName);
				_jpgdpix = value;
				RaisePropertyChanged(JPGDPIXPropertyName);
			}
		}
        public bool JPGSmoothing
		{
			get { return _jpgSmoothing; }
			set
			{
				if (_jpgSmoothing == value) return;

				RaisePropertyChanging(JPGSmoothingPropertyName);
				_jpgSmoothing = value;
				RaisePropertyChanged(JPGSmoothingPropertyName);
			}
		}
        public bool JPGInterlaced
		{
			get { return _jpgInterlaced; }
			set
			{
				if (_jpgInterlaced == value) return;

				RaisePropertyChanging(JPGInterlacedPropertyName);
				_jpgInterlaced = value;
				RaisePropertyChanged(JPGInterlacedPropertyName);
			}
		}
        public int JPGQuality
		{
			get { return _jpgQuality; }
			set
			{
				if (_jpgQuality == value) return;

				RaisePropertyChanging(JPGQualityPropertyName);
				_jpgQuality = value;
				RaisePropertyChanged(JPGQualityPropertyName);
			}
		}
        public ColorModelItem JPGColorModelItem
		{
			get { return _jpgColorModelItem; }
			set
			{
				if (_jpgColorModelItem == value) return;

				RaisePropertyChanging(JPGColorModelItemPropertyName);
				_jpgColorModelItem = value;
				RaisePropertyChanged(JPGColorModelItemPropertyName);
			}
		}
        /// <summary>
        /// Raises IconBackgroundColor as well, because for JPG the preview background is this color
        /// directly.
        /// </summary>
        public Color JPGSelectedColor
		{
			get { return _jpgSelectedColor; }
			set
			{
				if (_jpgSelectedColor == value) return;

				RaisePropertyChanging(JPGSelectedColorPropertyName);
				_jpgSelectedColor = value;
				RaisePropertyChanged(JPGSelectedColorPropertyName);
				RaisePropertyChanged(IconBackgroundColorPropertyName);
			}
		}
        public Visibility JPGSettingsVisibility
		{
			get { return _jpgsettingsVisibility; }
			set
			{
				if (_jpgsettingsVisibility == value) return;

				RaisePropertyChanging(JPGSettingsVisibilityPropertyName);
				_jpgsettingsVisibility = value;
				RaisePropertyChanged(JPGSettingsVisibilityPropertyName);
			}
		}

        public int PNGDPIX
		{
			get { return _pngdpix; }
			set
			{
				if (_pngdpix == value) return;

				RaisePropertyChanging(PNGDPIXPropertyName);
				_pngdpix = value;
				RaisePropertyChanged(PNGDPIXPropertyName);
			}
		}
        public bool PNGSmoothing
		{
			get { return _pngSmoothing; }
			set
			{
				if (_pngSmoothing == value) return;

				RaisePropertyChanging(PNGSmoothingPropertyName);
				_pngSmoothing = value;
				RaisePropertyChanged(PNGSmoothingPropertyName);
			}
		}
        public bool PNGInterlaced
		{
			get { return _pngInterlaced; }
			set
			{
				if (_pngInterlaced == value) return;

				RaisePropertyChanging(PNGInterlacedPropertyName);
				_pngInterlaced = value;
				RaisePropertyChanged(PNGInterlacedPropertyName);
			}
		}
        public OS PNGSelectedOs
		{
			get { return _pngSelectedOs; }
			set
			{
				if (_pngSelectedOs == value) return;

				RaisePropertyChanging(PNGSelectedOsPropertyName);
				_pngSelectedOs = value;
				RaisePropertyChanged(PNGSelectedOsPropertyName);
			}
		}
        public IconCategory PNGSelectedIconCategory
		{
			get { return _pngSelectedIconCategory; }
			set
			{
				if (_pngSelectedIconCategory == value) return;

				RaisePropertyChanging(PNGSelectedIconCategoryPropertyName);
				_pngSelectedIconCategory = value;
				RaisePropertyChanged(PNGSelectedIconCategoryPropertyName);
			}
		}        
        public Visibility PNGSettingsVisibility
		{
			get { return _pngsettingsVisibility; }
			set
			{
				if (_pngsettingsVisibility == value) return;

				RaisePropertyChanging(PNGSettingsVisibilityPropertyName);
				_pngsettingsVisibility = value;
				RaisePropertyChanged(PNGSettingsVisibilityPropertyName);
			}
		}
		
        /// <summary>
        /// Like the other panel visibilities, set by SelectedFormatType and shown only while XAML
        /// is the selected format.
        /// </summary>
        public Visibility XAMLSettingsVisibility
		{
			get { return _xamlsettingsVisibility; }
			set
			{
				if (_xamlsettingsVisibility == value) return;

				RaisePropertyChanging(XAMLSettingsVisibilityPropertyName);
				_xamlsettingsVisibility = value;
				RaisePropertyChanged(XAMLSettingsVisibilityPropertyName);
			}
		}
       
        public XamlExportTarget XamlExportTarget
		{
			get { return _xamlExportTarget; }
			set
			{
				if (_xamlExportTarget == value) return;

				RaisePropertyChanging(XamlExportTargetPropertyName);
				_xamlExportTarget = value;
				RaisePropertyChanged(XamlExportTargetPropertyName);
			}
		}
       
        public bool XAMLChangeForeground
		{
			get { return _xamlChangeForeground; }
			set
			{
				if (_xamlChangeForeground == value) return;

				RaisePropertyChanging(XAMLChangeForegroundPropertyName);
				_xamlChangeForeground = value;
				RaisePropertyChanged(XAMLChangeForegroundPropertyName);
			}
		}

        public Color XAMLSelectedForeground
		{
			get { return _xamlSelectedForeground; }
			set
			{
				if (_xamlSelectedForeground == value) return;

				RaisePropertyChanging(XAMLSelectedForegroundPropertyName);
				_xamlSelectedForeground = value;
				RaisePropertyChanged(XAMLSelectedForegroundPropertyName);
			}
		}
        
        public bool XAMLChangeBackground
		{
			get { return _xamlChangeBackground; }
			set
			{
				if (_xamlChangeBackground == value) return;

				RaisePropertyChanging(XAMLChangeBackgroundPropertyName);
				_xamlChangeBackground = value;
				RaisePropertyChanged(XAMLChangeBackgroundPropertyName);
			}
		}
        public Color XAMLSelectedBackground
		{
			get { return _xamlSelectedBackground; }
			set
			{
				if (_xamlSelectedBackground == value) return;

				RaisePropertyChanging(XAMLSelectedBackgroundPropertyName);
				_xamlSelectedBackground = value;
				RaisePropertyChanged(XAMLSelectedBackgroundPropertyName);
			}
		}

        /// <summary>
        /// The getter never returns null: on first read, or after null was assigned, it stores and
        /// returns a new empty list.
        /// </summary>
        public List<IconItem> Items
		{
			get { return _items ?? (_items = new List<IconItem>()); }
			// No equality check, so every assignment raises both notifications, even the same list
			// again.
			set
			{
				RaisePropertyChanging(ItemsPropertyName);
				_items = value;
				RaisePropertyChanged(ItemsPropertyName);
			    // SymbolCount takes the Count at assignment time (0 for null); items added to or
			    // removed from the list afterwards do not change it.
			    SymbolCount = value == null ? 0 : value.Count;
			}
		}

        /// <summary>
        /// A deferred query: each enumeration filters the current Items again by IsSelected, so it
        /// always shows the latest selection state.
        /// </summary>
        public IEnumerable<IconItem> SelectedItems
        {
            get { return Items.Where(cb => cb.IsSelected); }
        }

        /// <summary>
        /// Plain property with no change notification; bindings will not see it change.
        /// </summary>
        public VmMain VmMain
        {
            get { return _vmMain; }
            set { _vmMain = value; }
        }

        /// <summary>
        /// Computed on every read, and in most cases a new brush each time; it requires
        /// SelectedFormatType to be set because GetBackgroundColor reads its Format.
        /// </summary>
        public SolidColorBrush IconBackgroundColor
        {
            get
            {
                return GetBackgroundColor();
            }
        }
        /// <summary>
        /// Treats a color as absent when its alpha is zero, checked by the "#AARRGGBB" text form:
        /// Colors.Transparent gives "#00FFFFFF" and is true, opaque black "#FF000000" is false, and
        /// a default Color "#00000000" is true.
        /// </summary>
        private bool IsNoColor(Color color)
        {
            return color.ToString().Substring(0,3) == "#00";
        }
        public int SymbolCount
		{
			get { return _symbolCount; }
			set
			{
				if (_symbolCount == value) return;

				RaisePropertyChanging(SymbolCountPropertyName);
				_symbolCount = value;
				RaisePropertyChanged(SymbolCountPropertyName);
                // Re-raises IconBackgroundColor so a bound background refreshes whenever the count
                // changes.
                RaisePropertyChanged(IconBackgroundColorPropertyName);
			}
		}

        public string ExportDirectory
		{
			get { return _exportDirectory; }
			set
			{
                // StatusInfo is cleared before the equality check, so assigning even the current
                // value clears the status line; this throws if VmMain has not been assigned.
                VmMain.StatusInfo = "";
				if (_exportDirectory == value) return;
				RaisePropertyChanging(ExportDirectoryPropertyName);
				_exportDirectory = value;
				RaisePropertyChanged(ExportDirectoryPropertyName);
			}
		}
        public string ExportFilePrefix
		{
			get { return _exportFilePrefix; }
			set
			{
                // Same order as ExportDirectory: the status is cleared before the unchanged-value
                // check.
                VmMain.StatusInfo = "";
				if (_exportFilePrefix == value) return;
				RaisePropertyChanging(ExportFilePrefixPropertyName);
				_exportFilePrefix = value;
				RaisePropertyChanged(ExportFilePrefixPropertyName);
			}
		}
        public double SymbolSize
		{
			get { return _symbolSize; }
			set
			{
                // Compared with exact double equality; any different value counts as a change.
                VmMain.StatusInfo = "";
				if (_symbolSize == value) return;
				RaisePropertyChanging(SymbolSizePropertyName);
				_symbolSize = value;
				RaisePropertyChanged(SymbolSizePropertyName);
			}
		}

        public List<ExportFormatItem> FormatTypes
		{
			get
            {
                // Six entries in the order PNG, BMP, JPG, GIF, ICO, XAML with labels from
                // resources; IndexOfFormatType returns positions in this order.
                return _exportFormatItems ?? (_exportFormatItems = new List<ExportFormatItem>
                    {
                        new ExportFormatItem(ExportFormat.PNG, Resources.ExportPNG),
                        new ExportFormatItem(ExportFormat.BMP, Resources.ExportBMP),
                        new ExportFormatItem(ExportFormat.JPG, Resources.ExportJPG),
                        new ExportFormatItem(ExportFormat.GIF, Resources.ExportGIF),
                        new ExportFormatItem(ExportFormat.ICO, Resources.ExportICO),
                        new ExportFormatItem(ExportFormat.XAML, Resources.ExportXAML),
                    });
            }
			set
			{
				// Compares list references, so assigning a different list with the same contents
				// still counts as a change.
				if (_exportFormatItems == value) return;

				RaisePropertyChanging(FormatTypesPropertyName);
				_exportFormatItems = value;
				RaisePropertyChanged(FormatTypesPropertyName);
			}
		}

	    /// <summary>
	    /// Searches from index 0 and returns the first matching position, or -1 when no item has
	    /// that format; with the default list, JPG gives 2 and XAML gives 5.
	    /// </summary>
	    public int IndexOfFormatType(ExportFormat formatType)
	    {
	        return FormatTypes.FindIndex(0, delegate(ExportFormatItem item) { return item.Format == formatType; });
	    }

        /// <summary>
        /// Collapsed only when ICO is selected; with no format selected yet it stays Visible.
        /// </summary>
        public Visibility IsExportSizeSettingVisible
        {
            get
            {
                if (SelectedFormatType != null)
                {
                    if (SelectedFormatType.Format == ExportFormat.ICO)
                        return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ExportFormatItem SelectedFormatType
        {
            get
            {
                return _selectedFormatType;
            }
            set
            {
                // Clears the status before the unchanged-value check, so reselecting the current
                // format still clears it.
                VmMain.StatusInfo = "";
                if (_selectedFormatType == value) return;
                RaisePropertyChanging(SelectedFormatTypePropertyName);
                _selectedFormatType = value;
                RaisePropertyChanged(SelectedFormatTypePropertyName);

                //Hide all the settings controls
                PNGSettingsVisibility = Visibility.Hidden;                
                // Every panel is hidden before one is shown, so switching from PNG to GIF cannot
                // leave the PNG panel visible as well.
                BMPSettingsVisibility = Visibility.Hidden;
                JPGSettingsVisibility = Visibility.Hidden;
                GIFSettingsVisibility = Visibility.Hidden;
                ICOSettingsVisibility = Visibility.Hidden;
                XAMLSettingsVisibility = Visibility.Hidden;
                

                // Reads value.Format, so a value that differs from the current one must be
                // non-null; a format not in these six cases leaves every panel hidden.
                switch (value.Format)
                {
                    case ExportFormat.PNG:
                        PNGSettingsVisibility = Visibility.Visible;
                        break;
                    case ExportFormat.BMP:
                        BMPSettingsVisibility = Visibility.Visible;                        
                        break;
                    case ExportFormat.JPG:
                        JPGSettingsVisibility = Visibility.Visible;                        
                        break;
                    case ExportFormat.GIF:
                        GIFSettingsVisibility = Visibility.Visible;                        
                        break;
                    case ExportFormat.ICO:                        
                        ICOSettingsVisibility = Visibility.Visible;                        
                        break;
                    case ExportFormat.XAML:
                        XAMLSettingsVisibility = Visibility.Visible;                                                
                        break;
                }

                // Raised again without condition because each visibility setter skips its
                // notification when the value is unchanged, and IconBackgroundColor and the two
                // visibility flags below have no setters of their own to notify.
                RaisePropertyChanged(PNGSettingsVisibilityPropertyName);
                RaisePropertyChanged(BMPSettingsVisibilityPropertyName);
                RaisePropertyChanged(JPGSettingsVisibilityPropertyName);
                RaisePropertyChanged(GIFSettingsVisibilityPropertyName);
                RaisePropertyChanged(ICOSettingsVisibilityPropertyName);
                RaisePropertyChanged(XAMLSettingsVisibilityPropertyName);
                RaisePropertyChanged(IconBackgroundColorPropertyName);                

                RaisePropertyChanged(IsExportSizeSettingVisiblePropertyName);
                RaisePropertyChanged(IsxNameVisibilityPropertyName);
            }
        }
        
        /// <summary>
        /// Visible only while XAML is the selected format, and Collapsed when nothing is selected.
        /// </summary>
        public Visibility IsxNameVisibility
        {
            get
            {
                if (SelectedFormatType != null)
                {
                    if (SelectedFormatType.Format == ExportFormat.XAML)
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        private bool _xnameIsCheck = false;

        /// <summary>
        /// No equality check: every assignment raises the change, using the literal property name.
        /// </summary>
        public bool XnameIsCheck
        {
            get { return _xnameIsCheck; }
            set
            {
                _xnameIsCheck = value;
                RaisePropertyChanged("XnameIsCheck");
            }
        }
        /// <summary>
        /// Each read builds a new RelayCommand bound to SaveAs, so a binding that reads it again
        /// gets a different command instance.
        /// </summary>
        public ICommand ClickButtonSaveAs
        {
            get { return new RelayCommand(SaveAs); }
        }


        #endregion

        /// <summary>
        /// Gives code in the same assembly a way to raise change notifications on this view model,
        /// for example after changing an item inside Items.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// BMP uses its own color when that color has non-zero alpha; otherwise it falls back to
        /// the design view's background brush, or to the transparent BMP color when that brush is
        /// missing or transparent. JPG always uses JPGSelectedColor, and every other format gets
        /// Transparent.
        /// </summary>
        private SolidColorBrush GetBackgroundColor()
        {
            switch (SelectedFormatType.Format)
            {
                case ExportFormat.BMP:
                    {
                        if (!IsNoColor(BMPSelectedColor)) return new SolidColorBrush(BMPSelectedColor);
                        // The cast turns any brush that is not a SolidColorBrush into null, so
                        // gradients and other brushes are treated as having no background.
                        var designBackground = VmMain.VmDesign.IconBackgroundColor as SolidColorBrush;
                        if (designBackground == null || IsNoColor(designBackground.Color)) return new SolidColorBrush(BMPSelectedColor);
                        // Example: BMPSelectedColor left at default "#00000000" and a design
                        // background "#FFFFFFFF" return this very design brush instance rather
                        // than a copy.
                        return designBackground;
                    }
                case ExportFormat.JPG:
                    return new SolidColorBrush(JPGSelectedColor);
                default:
                    return new SolidColorBrush(Colors.Transparent);
            }
        }

        private void SaveAs()
        {
            // Seeds the event with the current directory so the folder browser can start from it.
            var vmArgs = new VmEventArgs(VmEventAction.BrowseFolder);
            vmArgs.Value = ExportDirectory;
            OnVmEvent(vmArgs);
            // Value is read right after OnVmEvent returns, so the handler must write the chosen
            // folder into this same args object during that call; a null Value leaves
            // ExportDirectory unchanged.
            if (vmArgs.Value != null) ExportDirectory = vmArgs.Value as string;
        }

    }
}
