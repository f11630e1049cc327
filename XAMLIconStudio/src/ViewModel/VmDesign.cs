/*
 * Holds the state behind an icon design view built from three layers: overlay, symbol and
 * background. Each layer has its own brush, size, position, drag offset and panel visibility.
 * SelectedPresenter names the active layer, and SetPresenter derives from it the settings title,
 * the red/black border highlights, which position panel is shown and the color-filter target. The
 * overlay and background type indexes switch their layer on or off and then hand off to
 * SelectedPresenter. Items, SymbolCount, SymbolIndex and SetNewSymbol together keep Symbol
 * pointing at one of the selected items. The commands manage the shared filter list, forward
 * browse and text requests to the view through OnVmEvent, and turn mouse drags into offset changes
 * on the active layer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using XAMLIconStudio.Properties;
using XAMLIconStudio.Utilities;
using XAMLIconStudio.View;
using XAMLIconStudio.ViewModel.Enums;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Items;

namespace XAMLIconStudio.ViewModel
{
    /// <summary>
    /// Most setters below skip unchanged values and raise PropertyChanging before the field write
    /// and PropertyChanged after it. GrayShades, Items and SelectedPresenter have no equality
    /// guard, so they act on every assignment.
    /// </summary>
    public class VmDesign : VmBase
    {
        /// <summary>
        /// The icon background starts transparent. The three layer background brushes below start
        /// null, and the reset commands set them back to null.
        /// </summary>
        Brush iconBackgroundColor = Brushes.Transparent;

        Brush overlaySymbolBackgroundColor;
        Brush symbolBackgroundColor;
        Brush backgroundSymbolBackgroundColor;

        double overlaySize;
        /// <summary>
        /// The overlay starts at (128, 128). Symbol and background positions start at the default
        /// Point (0, 0).
        /// </summary>
        Point overlayPosition = new Point(128, 128);
        /// <summary>
        /// Offsets are changed only by assignment or by the mouse-drag command, which adds each
        /// drag step to the active layer's pair.
        /// </summary>
        double overlayPositionOffsetX;
        double overlayPositionOffsetY;

        double symbolSize;
        Point symbolPosition;
        double symbolPositionOffsetX;
        double symbolPositionOffsetY;

        double backgroundSize;
        Point backgroundPosition;

        double backgroundPositionOffsetX;
        double backgroundPositionOffsetY;

        string overlayText;

        /// <summary>
        /// The handler is attached for the life of this instance. Any property change on
        /// ColorActionItem.Items re-announces GrayShades, whatever its sender or argument, so
        /// bindings re-read it when the color actions change.
        /// </summary>
        public VmDesign()
        {
            ColorActionItem.Items.PropertyChanged += (_, __) => RaisePropertyChanged(GrayShadesPropertyName);
        }

        #region ItemsProperty
        public const string ItemsPropertyName = "Items";
        List<IconItem> items;

        /// <summary>
        /// The getter creates an empty list on first read, so it never returns null. The setter
        /// always notifies, with no equality check, and then copies the new count into SymbolCount,
        /// which re-clamps SymbolIndex and re-picks Symbol. Assigning null stores null and sets
        /// SymbolCount to 0, and the next read replaces it with a fresh empty list.
        /// </summary>
        public List<IconItem> Items
        {
            get
            {
                return items ?? (items = new List<IconItem>());
            }

            set
            {
                RaisePropertyChanging(ItemsPropertyName);
                items = value;
                RaisePropertyChanged(ItemsPropertyName);
                // SymbolCount is set after the Items change is announced, so its own recalculation
                // already sees the new list.
                SymbolCount = value?.Count ?? 0;
            }
        }
        #endregion

        /// <summary>
        /// Looks up a filter by exact name with string.Equals, which is case-sensitive. An unknown
        /// name falls back to the first filter. When the list is empty, SelectedFilter is left as
        /// it is.
        /// </summary>
        public void SetFilter(string filterName)
        {
            FilterItem filter = Filters.FirstOrDefault(f => f.Name.Equals(filterName));
            if (filter == null)
            {
                // Going through the SelectedFilter setter means the previous filter may be saved
                // and the new one activated, just as when a filter is chosen directly.
                if (Filters.Any()) SelectedFilter = Filters[0];
            }
            else
            {
                SelectedFilter = filter;
            }
        }

        #region SelectedItemsProperty
        const string SelectedItemsPropertyName = "SelectedItems";

        public const string GrayShadesPropertyName = "GrayShades";

        /// <summary>
        /// The query is lazy and re-runs on every enumeration, so it always reflects the items'
        /// current IsSelected flags. SetNewSymbol enumerates it twice, once to count and once to
        /// index.
        /// </summary>
        public IEnumerable<IconItem> SelectedItems => Items.Where(i => i.IsSelected);

        bool grayShades;
        #endregion

        /// <summary>
        /// The setter has no equality guard, so every assignment raises GrayShades, even when the
        /// value is unchanged.
        /// </summary>
        public bool GrayShades
        {
            get => grayShades;
            set
            {
                grayShades = value;
                RaisePropertyChanged(GrayShadesPropertyName);
            }
        }
        #region IsCheckedForAllLayersProperty
        public const string IsCheckedForAllLayersPropertyName = "IsCheckedForAllLayers";

        /// <summary>
        /// This is one of two views of the same IsApplyFilterToAll flag. Its change notification is
        /// raised by the IsApplyFilterToAll setter, not here.
        /// </summary>
        public bool IsCheckedForAllLayers
        {
            get => IsApplyFilterToAll;
            set => IsApplyFilterToAll = value;
        }
        #endregion
        #region IsCheckedForCurrentLayerProperty
        public const string IsCheckedForCurrentLayerPropertyName = "IsCheckedForCurrentLayer";

        /// <summary>
        /// This is the inverse view of the same flag. Writing false here sets IsApplyFilterToAll to
        /// true, and the reverse also holds.
        /// </summary>
        public bool IsCheckedForCurrentLayer
        {
            get => !IsApplyFilterToAll;
            set => IsApplyFilterToAll = !value;
        }
        #endregion
        #region IsApplyFilterToAllProperty
        public const string IsApplyFilterToAllPropertyName = "IsApplyFilterToAll";

        bool isApplyFilterToAll;

        /// <summary>
        /// A real change notifies the flag itself, the ApplyFilterTo label and both checkbox views,
        /// and then retargets the color filter. An unchanged value returns early, so none of this
        /// runs.
        /// </summary>
        public bool IsApplyFilterToAll
        {
            get => isApplyFilterToAll;

            set
            {
                if (isApplyFilterToAll == value)
                {
                    return;
                }

                RaisePropertyChanging(IsApplyFilterToAllPropertyName);
                isApplyFilterToAll = value;
                RaisePropertyChanged(IsApplyFilterToAllPropertyName);
                RaisePropertyChanged(ApplyFilterToPropertyName);
                RaisePropertyChanged(IsCheckedForAllLayersPropertyName);
                RaisePropertyChanged(IsCheckedForCurrentLayerPropertyName);
                // This call must come after the field write, because SetNewFilterColorTarget reads
                // IsApplyFilterToAll to choose between All and the active layer.
                SetNewFilterColorTarget();
            }
        }
        #endregion
        #region CurrentTargetProperty
        public const string CurrentTargetPropertyName = "CurrentTarget";

        ColorActionTarget currentTarget;

        /// <summary>
        /// Mirrors ColorActionItem.CurrentTarget so the view can bind to it. It is written by
        /// SetNewFilterColorTarget.
        /// </summary>
        public ColorActionTarget CurrentTarget
        {
            get => currentTarget;

            set
            {
                if (currentTarget == value)
                {
                    return;
                }

                RaisePropertyChanging(CurrentTargetPropertyName);
                currentTarget = value;
                RaisePropertyChanged(CurrentTargetPropertyName);
            }
        }

        /// <summary>
        /// Picks where color actions apply. When apply-to-all is on, the target is All. Otherwise
        /// it follows the active layer; for example, Overlay gives ColorActionTarget.Overlay. Any
        /// other presenter value, such as None, also gives All.
        /// </summary>
        void SetNewFilterColorTarget()
        {
            if (IsApplyFilterToAll)
            {
                ColorActionItem.CurrentTarget = ColorActionTarget.All;
            }
            else
            {
                switch (SelectedPresenter)
                {
                    case PresenterType.Background:
                        ColorActionItem.CurrentTarget = ColorActionTarget.Background;
                        break;
                    case PresenterType.Overlay:
                        ColorActionItem.CurrentTarget = ColorActionTarget.Overlay;
                        break;
                    case PresenterType.Symbol:
                        ColorActionItem.CurrentTarget = ColorActionTarget.Symbol;
                        break;
                    default:
                        ColorActionItem.CurrentTarget = ColorActionTarget.All;
                        break;
                }
            }
            // The value is copied back from ColorActionItem instead of from a local variable, so
            // CurrentTarget shows whatever that object now holds. The setter's equality check
            // suppresses repeated notifications.
            CurrentTarget = ColorActionItem.CurrentTarget;
        }
        #endregion
        #region ApplyFilterToProperty
        public const string ApplyFilterToPropertyName = "ApplyFilterTo";

        /// <summary>
        /// Recomputed on every read. It changes only with IsApplyFilterToAll, whose setter raises
        /// this name.
        /// </summary>
        public string ApplyFilterTo => !IsApplyFilterToAll ? Resources.Filter_ForActiveLevel : Resources.Filter_ForAllLevel;
        #endregion
        #region IconBackgroundColorProperty
        public const string IconBackgroundColorPropertyName = "IconBackgroundColor";

        public Brush IconBackgroundColor
        {
            get => iconBackgroundColor;

            set
            {
                // Brushes are compared with ==, which is reference equality for Brush. An
                // equal-looking but distinct brush instance still counts as a change.
                if (iconBackgroundColor == value)
                {
                    return;
                }

                RaisePropertyChanging(IconBackgroundColorPropertyName);
                iconBackgroundColor = value;
                RaisePropertyChanged(IconBackgroundColorPropertyName);
            }
        }
        #endregion
        #region OverlaySymbolBackgroundColorProperty
        public const string OverlaySymbolBackgroundColorPropertyName = "OverlaySymbolBackgroundColor";

        public Brush OverlaySymbolBackgroundColor
        {
            get => overlaySymbolBackgroundColor;

            set
            {
                if (overlaySymbolBackgroundColor == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlaySymbolBackgroundColorPropertyName);
                overlaySymbolBackgroundColor = value;
                RaisePropertyChanged(OverlaySymbolBackgroundColorPropertyName);
            }
        }
        #endregion
        #region SymbolBackgroundColorProperty
        public const string SymbolBackgroundColorPropertyName = "SymbolBackgroundColor";

        public Brush SymbolBackgroundColor
        {
            get => symbolBackgroundColor;

            set
            {
                if (symbolBackgroundColor == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolBackgroundColorPropertyName);
                symbolBackgroundColor = value;
                RaisePropertyChanged(SymbolBackgroundColorPropertyName);
            }
        }
        #endregion
        #region BackgroundSymbolBackgroundColorProperty
        public const string BackgroundSymbolBackgroundColorPropertyName = "BackgroundSymbolBackgroundColor";

        public Brush BackgroundSymbolBackgroundColor
        {
            get => backgroundSymbolBackgroundColor;

            set
            {
                if (backgroundSymbolBackgroundColor == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundSymbolBackgroundColorPropertyName);
                backgroundSymbolBackgroundColor = value;
                RaisePropertyChanged(BackgroundSymbolBackgroundColorPropertyName);
            }
        }
        #endregion
        #region OverlaySizeProperty
        public const string OverlaySizePropertyName = "OverlaySize";

        public double OverlaySize
        {
            get => overlaySize;

            set
            {
                // A double compared with == treats NaN as unequal to itself, so assigning NaN
                // always notifies.
                if (overlaySize == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlaySizePropertyName);
                overlaySize = value;
                RaisePropertyChanged(OverlaySizePropertyName);
            }
        }
        #endregion
        #region OverlayPositionProperty
        public const string OverlayPositionPropertyName = "OverlayPosition";

        public Point OverlayPosition
        {
            get => overlayPosition;

            set
            {
                // Point equality compares X and Y by value, so writing the same coordinates again
                // raises nothing.
                if (overlayPosition == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayPositionPropertyName);
                overlayPosition = value;
                RaisePropertyChanged(OverlayPositionPropertyName);
            }
        }
        #endregion
        #region OverlayPositionOffsetXProperty
        public const string OverlayPositionOffsetXPropertyName = "OverlayPositionOffsetX";

        public double OverlayPositionOffsetX
        {
            get => overlayPositionOffsetX;

            set
            {
                if (overlayPositionOffsetX == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayPositionOffsetXPropertyName);
                overlayPositionOffsetX = value;
                RaisePropertyChanged(OverlayPositionOffsetXPropertyName);
            }
        }
        #endregion
        #region OverlayPositionOffsetYProperty
        public const string OverlayPositionOffsetYPropertyName = "OverlayPositionOffsetY";

        public double OverlayPositionOffsetY
        {
            get => overlayPositionOffsetY;

            set
            {
                if (overlayPositionOffsetY == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayPositionOffsetYPropertyName);
                overlayPositionOffsetY = value;
                RaisePropertyChanged(OverlayPositionOffsetYPropertyName);
            }
        }
        #endregion
        #region OverlayPositionSettingVisibilityProperty
        public const string OverlayPositionSettingVisibilityPropertyName = "OverlayPositionSettingVisibility";

        /// <summary>
        /// All panel visibilities start Hidden. SetPresenter recomputes the four position and
        /// text-settings ones each time the active layer changes.
        /// </summary>
        Visibility overlayPositionSettingVisibility = Visibility.Hidden;

        public Visibility OverlayPositionSettingVisibility
        {
            get => overlayPositionSettingVisibility;

            set
            {
                if (overlayPositionSettingVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayPositionSettingVisibilityPropertyName);
                overlayPositionSettingVisibility = value;
                RaisePropertyChanged(OverlayPositionSettingVisibilityPropertyName);
            }
        }
        #endregion
        #region OverlayTextSettingsVisibilityProperty
        public const string OverlayTextSettingsVisibilityPropertyName = "OverlayTextSettingsVisibility";

        Visibility overlayTextSettingsVisibility = Visibility.Hidden;

        /// <summary>
        /// This panel follows the overlay type rather than the active layer, so SetPresenter keeps
        /// it visible for text overlays even while another layer is active.
        /// </summary>
        public Visibility OverlayTextSettingsVisibility
        {
            get => overlayTextSettingsVisibility;


            set
            {
                if (overlayTextSettingsVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayTextSettingsVisibilityPropertyName);
                overlayTextSettingsVisibility = value;
                RaisePropertyChanged(OverlayTextSettingsVisibilityPropertyName);
            }
        }
        #endregion
        #region SymbolSizeProperty
        public const string SymbolSizePropertyName = "SymbolSize";

        public double SymbolSize
        {
            get => symbolSize;

            set
            {
                if (symbolSize == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolSizePropertyName);
                symbolSize = value;
                RaisePropertyChanged(SymbolSizePropertyName);
            }
        }
        #endregion
        #region SymbolPositionProperty
        public const string SymbolPositionPropertyName = "SymbolPosition";

        public Point SymbolPosition
        {
            get => symbolPosition;

            set
            {
                if (symbolPosition == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolPositionPropertyName);
                symbolPosition = value;
                RaisePropertyChanged(SymbolPositionPropertyName);
            }
        }
        #endregion
        #region SymbolPositionOffsetXProperty
        public const string SymbolPositionOffsetXPropertyName = "SymbolPositionOffsetX";

        public double SymbolPositionOffsetX
        {
            get => symbolPositionOffsetX;

            set
            {
                if (symbolPositionOffsetX == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolPositionOffsetXPropertyName);
                symbolPositionOffsetX = value;
                RaisePropertyChanged(SymbolPositionOffsetXPropertyName);
            }
        }
        #endregion
        #region SymbolPositionOffsetYProperty
        public const string SymbolPositionOffsetYPropertyName = "SymbolPositionOffsetY";

        public double SymbolPositionOffsetY
        {
            get => symbolPositionOffsetY;

            set
            {
                if (symbolPositionOffsetY == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolPositionOffsetYPropertyName);
                symbolPositionOffsetY = value;
                RaisePropertyChanged(SymbolPositionOffsetYPropertyName);
            }
        }
        #endregion
        #region SymbolPositionSettingVisibilityProperty
        public const string SymbolPositionSettingVisibilityPropertyName = "SymbolPositionSettingVisibility";

        Visibility symbolPositionSettingVisibility = Visibility.Hidden;

        public Visibility SymbolPositionSettingVisibility
        {
            get => symbolPositionSettingVisibility;

            set
            {
                if (symbolPositionSettingVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolPositionSettingVisibilityPropertyName);
                symbolPositionSettingVisibility = value;
                RaisePropertyChanged(SymbolPositionSettingVisibilityPropertyName);
            }
        }
        #endregion
        #region BackgroundSizeProperty
        public const string BackgroundSizePropertyName = "BackgroundSize";

        public double BackgroundSize
        {
            get => backgroundSize;

            set
            {
                if (backgroundSize == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundSizePropertyName);
                backgroundSize = value;
                RaisePropertyChanged(BackgroundSizePropertyName);
            }
        }
        #endregion
        #region BackgroundPositionProperty
        public const string BackgroundPositionPropertyName = "BackgroundPosition";

        public Point BackgroundPosition
        {
            get => backgroundPosition;

            set
            {
                if (backgroundPosition == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundPositionPropertyName);
                backgroundPosition = value;
                RaisePropertyChanged(BackgroundPositionPropertyName);
            }
        }
        #endregion
        #region BackgroundPositionOffsetXProperty
        public const string BackgroundPositionOffsetXPropertyName = "BackgroundPositionOffsetX";

        public double BackgroundPositionOffsetX
        {
            get => backgroundPositionOffsetX;

            set
            {
                if (backgroundPositionOffsetX == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundPositionOffsetXPropertyName);
                backgroundPositionOffsetX = value;
                RaisePropertyChanged(BackgroundPositionOffsetXPropertyName);
            }
        }
        #endregion
        #region BackgroundPositionOffsetYProperty
        public const string BackgroundPositionOffsetYPropertyName = "BackgroundPositionOffsetY";

        public double BackgroundPositionOffsetY
        {
            get => backgroundPositionOffsetY;

            set
            {
                if (backgroundPositionOffsetY == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundPositionOffsetYPropertyName);
                backgroundPositionOffsetY = value;
                RaisePropertyChanged(BackgroundPositionOffsetYPropertyName);
            }
        }
        #endregion
        #region BackgroundPositionSettingVisibilityProperty
        public const string BackgroundPositionSettingVisibilityPropertyName = "BackgroundPositionSettingVisibility";

        Visibility backgroundPositionSettingVisibility = Visibility.Hidden;

        public Visibility BackgroundPositionSettingVisibility
        {
            get => backgroundPositionSettingVisibility;

            set
            {
                if (backgroundPositionSettingVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundPositionSettingVisibilityPropertyName);
                backgroundPositionSettingVisibility = value;
                RaisePropertyChanged(BackgroundPositionSettingVisibilityPropertyName);
            }
        }
        #endregion
        #region OverlayTextProperty
        public const string OverlayTextPropertyName = "OverlayText";

        public string OverlayText
        {
            get => overlayText;

            set
            {
                if (overlayText == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayTextPropertyName);
                overlayText = value;
                RaisePropertyChanged(OverlayTextPropertyName);
            }
        }
        #endregion
        #region OverlaySymbolNameVisibilityProperty
        public const string OverlaySymbolNameVisibilityPropertyName = "OverlaySymbolNameVisibility";

        Visibility overlaySymbolNameVisibility = Visibility.Hidden;

        public Visibility OverlaySymbolNameVisibility
        {
            get => overlaySymbolNameVisibility;

            set
            {
                if (overlaySymbolNameVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlaySymbolNameVisibilityPropertyName);
                overlaySymbolNameVisibility = value;
                RaisePropertyChanged(OverlaySymbolNameVisibilityPropertyName);
            }
        }
        #endregion
        #region OverlayTextVisibilityProperty
        public const string OverlayTextVisibilityPropertyName = "OverlayTextVisibility";

        Visibility overlayTextVisibility = Visibility.Hidden;

        public Visibility OverlayTextVisibility
        {
            get => overlayTextVisibility;

            set
            {
                if (overlayTextVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayTextVisibilityPropertyName);
                overlayTextVisibility = value;
                RaisePropertyChanged(OverlayTextVisibilityPropertyName);
            }
        }
        #endregion
        #region BackgroundSymbolNameVisiblityProperty
        public const string BackgroundSymbolNameVisiblityPropertyName = "BackgroundSymbolNameVisiblity";

        Visibility backgroundSymbolNameVisiblity = Visibility.Hidden;

        public Visibility BackgroundSymbolNameVisiblity
        {
            get => backgroundSymbolNameVisiblity;

            set
            {
                if (backgroundSymbolNameVisiblity == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundSymbolNameVisiblityPropertyName);
                backgroundSymbolNameVisiblity = value;
                RaisePropertyChanged(BackgroundSymbolNameVisiblityPropertyName);
            }
        }
        #endregion
        #region BackgroundFormSelectionVisibilityProperty
        public const string BackgroundFormSelectionVisibilityPropertyName = "BackgroundFormSelectionVisibility";

        Visibility backgroundFormSelectionVisibility = Visibility.Hidden;

        public Visibility BackgroundFormSelectionVisibility
        {
            get => backgroundFormSelectionVisibility;

            set
            {
                if (backgroundFormSelectionVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundFormSelectionVisibilityPropertyName);
                backgroundFormSelectionVisibility = value;
                RaisePropertyChanged(BackgroundFormSelectionVisibilityPropertyName);
            }
        }
        #endregion

        #region SelectedOverlayTypeIndexProperty
        public const string SelectedOverlayTypeIndexPropertyName = "SelectedOverlayTypeIndex";

        int selectedOverlayTypeIndex;

        /// <summary>
        /// After storing and announcing the index, the setter converts it to OverlayType and
        /// reconfigures the overlay layer. Because the field is written first, SetPresenter's read
        /// of SelectedOverlayType already sees the new type. An index that matches none of the
        /// three cases is stored, but nothing else changes.
        /// </summary>
        public int SelectedOverlayTypeIndex
        {
            get => selectedOverlayTypeIndex;

            set
            {
                if (selectedOverlayTypeIndex == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedOverlayTypeIndexPropertyName);
                selectedOverlayTypeIndex = value;
                RaisePropertyChanged(SelectedOverlayTypeIndexPropertyName);

                OverlayType type = (OverlayType)Enum.ToObject(typeof(OverlayType), value);

                switch (type)
                {
                    // Switching the overlay off clears the file before the symbol. The
                    // OverlaySymbol getter rebuilds from OverlaySymbolFile, so this order stops a
                    // later read from reloading the old path. The symbol layer then becomes the
                    // active one.
                    case OverlayType.Without:
                        OverlaySymbolNameVisibility = Visibility.Hidden;
                        OverlayTextVisibility = Visibility.Hidden;
                        OverlaySymbolFile = null;
                        OverlaySymbol = null;
                        IsBrowseOverlaySymbolEnabled = false;
                        SelectedPresenter = PresenterType.Symbol;

                        break;
                    // The symbol case keeps any file and symbol already chosen. It only enables
                    // browsing and makes the overlay layer active.
                    case OverlayType.Symbol:
                        OverlaySymbolNameVisibility = Visibility.Visible;
                        OverlayTextVisibility = Visibility.Hidden;
                        IsBrowseOverlaySymbolEnabled = true;
                        SelectedPresenter = PresenterType.Overlay;
                        break;
                    // A text overlay drops any overlay symbol, makes the overlay active and then
                    // asks the view, through a SetFocusToTextBox event naming "OverlayText", to
                    // move focus to the text box.
                    case OverlayType.Text:
                        OverlaySymbolNameVisibility = Visibility.Hidden;
                        OverlayTextVisibility = Visibility.Visible;
                        OverlaySymbolFile = null;
                        OverlaySymbol = null;
                        IsBrowseOverlaySymbolEnabled = false;
                        SelectedPresenter = PresenterType.Overlay;

                        VmEventArgs e = new VmEventArgs(VmEventAction.SetFocusToTextBox) { Value = "OverlayText" };
                        OnVmEvent(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Derived from the stored index on each read. SetPresenter uses it to decide whether text
        /// settings are shown.
        /// </summary>
        OverlayType SelectedOverlayType => (OverlayType)Enum.ToObject(typeof(OverlayType), SelectedOverlayTypeIndex);

        /// <summary>
        /// Lets outside code raise PropertyChanged for any name, such as one of the name constants,
        /// without changing a value.
        /// </summary>
        public void Raise(string name)
        {
            RaisePropertyChanged(name);
        }
        #endregion

        #region SelectedBackgroundTypeIndexProperty
        public const string SelectedBackgroundTypeIndexPropertyName = "SelectedBackgroundTypeIndex";

        int selectedBackgroundTypeIndex;

        /// <summary>
        /// Works like the overlay index, but covers the background layer. Here the default branch
        /// shares the Without handling, so any index not matching Button or Form clears the
        /// background and returns to the symbol layer.
        /// </summary>
        public int SelectedBackgroundTypeIndex
        {
            get => selectedBackgroundTypeIndex;

            set
            {
                if (selectedBackgroundTypeIndex == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedBackgroundTypeIndexPropertyName);
                selectedBackgroundTypeIndex = value;
                RaisePropertyChanged(SelectedBackgroundTypeIndexPropertyName);
                BackgroundType type = (BackgroundType)Enum.ToObject(typeof(BackgroundType), value);
                switch (type)
                {
                    case BackgroundType.Without:
                    default:
                        BackgroundSymbolNameVisiblity = Visibility.Hidden;
                        BackgroundFormSelectionVisibility = Visibility.Hidden;
                        // The file is cleared before the symbol so that the lazy BackgroundSymbol
                        // getter does not rebuild from a stale path.
                        BackgroundSymbolFile = null;
                        BackgroundSymbol = null;
                        IsBrowseBackgroundSymbolEnabled = false;
                        SelectedPresenter = PresenterType.Symbol;
                        break;
                    case BackgroundType.Button:
                        BackgroundSymbolNameVisiblity = Visibility.Visible;
                        BackgroundFormSelectionVisibility = Visibility.Hidden;
                        IsBrowseBackgroundSymbolEnabled = true;
                        SelectedPresenter = PresenterType.Background;
                        break;
                    case BackgroundType.Form:
                        BackgroundSymbolNameVisiblity = Visibility.Hidden;
                        BackgroundFormSelectionVisibility = Visibility.Visible;
                        BackgroundSymbolFile = null;
                        BackgroundSymbol = null;
                        IsBrowseBackgroundSymbolEnabled = false;
                        SelectedPresenter = PresenterType.Background;
                        break;
                }
            }
        }
        #endregion

        #region SelectedSettingsProperty
        public const string SelectedSettingsPropertyName = "SelectedSettings";

        string selectedSettings;

        /// <summary>
        /// Holds the resource text that SetPresenter selects for the active layer. A None presenter
        /// leaves it unchanged.
        /// </summary>
        public string SelectedSettings
        {
            get => selectedSettings;

            set
            {
                if (selectedSettings == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedSettingsPropertyName);
                selectedSettings = value;
                RaisePropertyChanged(SelectedSettingsPropertyName);
            }
        }
        #endregion
        #region SymbolBorderBrushProperty
        public const string SymbolBorderBrushPropertyName = "SymbolBorderBrush";

        /// <summary>
        /// This border starts blue and the other two start transparent. The first SetPresenter call
        /// replaces all three with red for the active layer and black for the rest.
        /// </summary>
        Brush symbolBorderBrush = Brushes.Blue;

        public Brush SymbolBorderBrush
        {
            get => symbolBorderBrush;

            set
            {
                // Unlike its sibling border properties, this one uses the static Equals, so it
                // also handles null on either side.
                if (Equals(symbolBorderBrush, value))
                {
                    return;
                }

                RaisePropertyChanging(SymbolBorderBrushPropertyName);
                symbolBorderBrush = value;
                RaisePropertyChanged(SymbolBorderBrushPropertyName);
            }
        }
        #endregion
        #region OverlaySymbolBorderBrushProperty
        public const string OverlaySymbolBorderBrushPropertyName = "OverlaySymbolBorderBrush";

        Brush overlaySymbolBorderBrush = Brushes.Transparent;

        public Brush OverlaySymbolBorderBrush
        {
            get => overlaySymbolBorderBrush;

            set
            {
                if (overlaySymbolBorderBrush == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlaySymbolBorderBrushPropertyName);
                overlaySymbolBorderBrush = value;
                RaisePropertyChanged(OverlaySymbolBorderBrushPropertyName);
            }
        }
        #endregion
        #region BackgroundSymbolBorderBrushProperty
        public const string BackgroundSymbolBorderBrushPropertyName = "BackgroundSymbolBorderBrush";

        Brush backgroundSymbolBorderBrush = Brushes.Transparent;

        public Brush BackgroundSymbolBorderBrush
        {
            get => backgroundSymbolBorderBrush;

            set
            {
                if (backgroundSymbolBorderBrush == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundSymbolBorderBrushPropertyName);
                backgroundSymbolBorderBrush = value;
                RaisePropertyChanged(BackgroundSymbolBorderBrushPropertyName);
            }
        }
        #endregion

        #region SymbolCountProperty
        public const string SymbolCountPropertyName = "SymbolCount";

        int symbolCount;

        /// <summary>
        /// Tracks the total number of items, not the selected ones. Each change re-announces
        /// SymbolIndex and Symbol and then brings the index back into range. For example, when the
        /// count drops from 10 to 4 while the index is 6, the index is reset to 0, and that setter
        /// re-picks Symbol through SetNewSymbol.
        /// </summary>
        public int SymbolCount
        {
            get => symbolCount;

            set
            {
                if (symbolCount == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolCountPropertyName);
                symbolCount = value;
                RaisePropertyChanged(SymbolCountPropertyName);

                // The field is reset directly, because the SymbolIndex setter rejects every
                // index while the count is 0.
                if (value == 0)
                {
                    symbolIndex = 0;
                }

                // These notifications are raised even when the index field itself stays the same,
                // so bound "n of m" style displays refresh together with the new count.
                RaisePropertyChanged(SymbolIndexPropertyName);
                RaisePropertyChanged(SymbolPropertyName);

                if (value == 0)
                {
                    Symbol = null;
                    return;
                }

                // An index that is still in range is kept, and the symbol is re-picked at that
                // position.
                if (SymbolIndex >= value)
                {
                    SymbolIndex = 0;
                    return;
                }

                SetNewSymbol();
            }
        }
        /// <summary>
        /// Example with 3 selected items: index 2 gives the third selected item. Index 5 resets to
        /// 0 through the index setter, which calls back here and gives the first selected item.
        /// With no items selected and index 0, Symbol becomes null.
        /// </summary>
        void SetNewSymbol()
        {
            int count = SelectedItems.Count();

            // The index is bounds-checked against the number of selected items, not the total
            // count. Past that number it resets to 0, and the index setter calls this method
            // again. At index 0 with nothing selected, the symbol is cleared below.
            if (SymbolIndex >= count && SymbolIndex > 0)
            {
                SymbolIndex = 0;
                return;
            }
            Symbol = count == 0 ? null : SelectedItems.ElementAt(SymbolIndex);
        }
        #endregion
        #region SymbolProperty
        public const string SymbolPropertyName = "Symbol";

        IconItem symbol;

        /// <summary>
        /// Compared by reference. Reselecting the same IconItem instance raises nothing.
        /// </summary>
        public IconItem Symbol
        {
            get => symbol;

            set
            {
                if (symbol == value)
                {
                    return;
                }

                RaisePropertyChanging(SymbolPropertyName);
                symbol = value;
                RaisePropertyChanged(SymbolPropertyName);
            }
        }
        #endregion
        #region SymbolIndexProperty
        public const string SymbolIndexPropertyName = "SymbolIndex";

        int symbolIndex;

        /// <summary>
        /// Out-of-range values are dropped silently, so there is no wrap-around. With 5 items at
        /// index 4, the Next command's ++ asks for 5 and nothing happens. At index 0, Previous asks
        /// for -1 and is ignored. While SymbolCount is 0, every value is rejected.
        /// </summary>
        public int SymbolIndex
        {
            get => symbolIndex;

            set
            {
                if (symbolIndex == value || value < 0 || value >= SymbolCount)
                {
                    return;
                }

                RaisePropertyChanging(SymbolIndexPropertyName);
                symbolIndex = value;
                RaisePropertyChanged(SymbolIndexPropertyName);

                // Reached only after a real change, so a rejected index never changes Symbol.
                SetNewSymbol();
            }
        }
        #endregion
        #region OverlayTypesProperty
        public const string OverlayTypesPropertyName = "OverlayTypes";

        List<string> overlayTypes;

        /// <summary>
        /// Built on first read from three localized strings. SelectedOverlayTypeIndex is cast
        /// straight to OverlayType, so a position in this list names the right type only while the
        /// entries keep the enum's order.
        /// </summary>
        public List<string> OverlayTypes
        {
            get
            {
                return overlayTypes ?? (overlayTypes = new List<string>
                {
                    Resources.OverlayTypeWithout,
                    Resources.OverlayTypeSymbol,
                    Resources.OverlayTypeText
                });
            }

            set
            {
                if (overlayTypes == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlayTypesPropertyName);
                overlayTypes = value;
                RaisePropertyChanged(OverlayTypesPropertyName);
            }
        }
        #endregion
        #region BackgroundTypesProperty
        public const string BackgroundTypesPropertyName = "BackgroundTypes";

        List<string> backgroundTypes;

        /// <summary>
        /// Its three entries line up with BackgroundType in the same way that OverlayTypes lines up
        /// with OverlayType.
        /// </summary>
        public List<string> BackgroundTypes
        {
            get
            {
                return backgroundTypes ?? (backgroundTypes = new List<string>
                {
                    Resources.BackgroundTypeWithout,
                    Resources.BackgroundTypeButton,
                    Resources.BackgroundTypeForm
                });
            }

            set
            {
                if (backgroundTypes == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundTypesPropertyName);
                backgroundTypes = value;
                RaisePropertyChanged(BackgroundTypesPropertyName);
            }
        }
        #endregion

        #region IsBrowseOverlaySymbolEnabledProperty
        public const string IsBrowseOverlaySymbolEnabledPropertyName = "IsBrowseOverlaySymbolEnabled";

        bool isBrowseOverlaySymbolEnabled;

        /// <summary>
        /// Set by the overlay type switch, and true only for the symbol overlay type.
        /// </summary>
        public bool IsBrowseOverlaySymbolEnabled
        {
            get => isBrowseOverlaySymbolEnabled;

            set
            {
                if (isBrowseOverlaySymbolEnabled == value)
                {
                    return;
                }

                RaisePropertyChanging(IsBrowseOverlaySymbolEnabledPropertyName);
                isBrowseOverlaySymbolEnabled = value;
                RaisePropertyChanged(IsBrowseOverlaySymbolEnabledPropertyName);
            }
        }
        #endregion
        #region IsBrowseBackgroundSymbolEnabledProperty
        public const string IsBrowseBackgroundSymbolEnabledPropertyName = "IsBrowseBackgroundSymbolEnabled";

        bool isBrowseBackgroundSymbolEnabled;

        public bool IsBrowseBackgroundSymbolEnabled
        {
            get => isBrowseBackgroundSymbolEnabled;

            set
            {
                if (isBrowseBackgroundSymbolEnabled == value)
                {
                    return;
                }

                RaisePropertyChanging(IsBrowseBackgroundSymbolEnabledPropertyName);
                isBrowseBackgroundSymbolEnabled = value;
                RaisePropertyChanged(IsBrowseBackgroundSymbolEnabledPropertyName);
            }
        }
        #endregion

        #region OverlaySymbolFileProperty
        public const string OverlaySymbolFilePropertyName = "OverlaySymbolFile";

        string overlaySymbolFile;

        /// <summary>
        /// Holds the path that the lazy OverlaySymbol getter loads from. Browsing writes it before
        /// the symbol, and switching the overlay type to Without or Text clears it.
        /// </summary>
        public string OverlaySymbolFile
        {
            get => overlaySymbolFile;

            set
            {
                if (overlaySymbolFile == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlaySymbolFilePropertyName);
                overlaySymbolFile = value;
                RaisePropertyChanged(OverlaySymbolFilePropertyName);
            }
        }
        #endregion
        #region BackgroundSymbolFileProperty
        public const string BackgroundSymbolFilePropertyName = "BackgroundSymbolFile";

        string backgroundSymbolFile;

        public string BackgroundSymbolFile
        {
            get => backgroundSymbolFile;

            set
            {
                if (backgroundSymbolFile == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundSymbolFilePropertyName);
                backgroundSymbolFile = value;
                RaisePropertyChanged(BackgroundSymbolFilePropertyName);
            }
        }
        #endregion

        #region OverlaySymbolProperty
        public const string OverlaySymbolPropertyName = "OverlaySymbol";

        IconItem overlaySymbol;

        /// <summary>
        /// The getter rebuilds the item from OverlaySymbolFile whenever the cache is null or has an
        /// empty path, and stores it without raising any notification. If the loader returns an
        /// item with an empty path, the rebuild repeats on every read.
        /// </summary>
        public IconItem OverlaySymbol
        {
            get
            {
                if (overlaySymbol == null || string.IsNullOrEmpty(overlaySymbol.Path))
                {
                    overlaySymbol = CreateIconWithMetadata(OverlaySymbolFile, OverlaySymbolDecrypt);
                }
                return overlaySymbol;
            }

            set
            {
                if (overlaySymbol == value)
                {
                    return;
                }

                RaisePropertyChanging(OverlaySymbolPropertyName);
                overlaySymbol = value;
                RaisePropertyChanged(OverlaySymbolPropertyName);
            }
        }

        /// <summary>
        /// A plain flag with no change notification. When it is true, the browse command passes
        /// null to the view instead of the current overlay symbol.
        /// </summary>
        bool overlaySymbolDecrypt;

        public bool OverlaySymbolDecrypt
        {
            get => overlaySymbolDecrypt;
            set => overlaySymbolDecrypt = value;
        }

        #endregion
        #region OverlayTextFontProperty
        public const string OverlayTextFontPropertyName = "OverlayTextFont";

        FontItem overlayTextFont;

        /// <summary>
        /// Created on first read, so bindings always get a FontItem. The setter uses the static
        /// Equals, which tolerates null.
        /// </summary>
        public FontItem OverlayTextFont
        {
            get
            {
                return overlayTextFont ?? (overlayTextFont = new FontItem());
            }

            set
            {
                if (Equals(overlayTextFont, value))
                {
                    return;
                }

                RaisePropertyChanging(OverlayTextFontPropertyName);
                overlayTextFont = value;
                RaisePropertyChanged(OverlayTextFontPropertyName);
            }
        }
        #endregion
        #region BackgroundSymbolProperty
        public const string BackgroundSymbolPropertyName = "BackgroundSymbol";

        IconItem backgroundSymbol;

        /// <summary>
        /// Has the same lazy rebuild rules as OverlaySymbol, using BackgroundSymbolFile as the
        /// path.
        /// </summary>
        public IconItem BackgroundSymbol
        {
            get
            {
                if (backgroundSymbol == null || string.IsNullOrEmpty(backgroundSymbol.Path))
                {
                    backgroundSymbol = CreateIconWithMetadata(BackgroundSymbolFile, BackgroundSymbolDecrypt);
                }
                return backgroundSymbol;
            }

            set
            {
                if (backgroundSymbol == value)
                {
                    return;
                }

                RaisePropertyChanging(BackgroundSymbolPropertyName);
                backgroundSymbol = value;
                RaisePropertyChanged(BackgroundSymbolPropertyName);
            }
        }

        /// <summary>
        /// When this flag is true, the background browse command passes null to the view instead of
        /// the current item.
        /// </summary>
        bool backgroundSymbolDecrypt;

        public bool BackgroundSymbolDecrypt
        {
            get => backgroundSymbolDecrypt;
            set => backgroundSymbolDecrypt = value;
        }
        #endregion
        #region FormSymbolProperty
        public const string FormSymbolPropertyName = "FormSymbol";

        FormItem formSymbol;

        public FormItem FormSymbol
        {
            get => formSymbol;

            set
            {
                if (formSymbol == value)
                {
                    return;
                }

                RaisePropertyChanging(FormSymbolPropertyName);
                formSymbol = value;
                RaisePropertyChanged(FormSymbolPropertyName);
            }
        }
        #endregion

        #region FiltersProperty
        public const string FiltersPropertyName = "Filters";

        /// <summary>
        /// Exposes FilterItem's static collection directly. Adding or removing here changes that
        /// one list, which is shared by every reader.
        /// </summary>
        public ObservableCollection<FilterItem> Filters => FilterItem.Filters;
        #endregion
        #region SelectedFilterProperty
        public const string SelectedFilterPropertyName = "SelectedFilter";

        FilterItem selectedFilter;

        /// <summary>
        /// Order matters here. The old filter is saved while IsEnabledFilter still describes it.
        /// Then the new filter is stored and activated, and reset visibility and editability are
        /// derived from its type. A Default filter hides reset and disables editing, and any other
        /// type shows reset and enables editing.
        /// </summary>
        public FilterItem SelectedFilter
        {
            get => selectedFilter;

            set
            {
                if (selectedFilter == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedFilterPropertyName);
                // An editable filter keeps its edits; the new filter's settings are then loaded.
                if (selectedFilter != null && IsEnabledFilter) selectedFilter.Save();
                selectedFilter = value;
                value.Activate();
                CanResetFilter = value.FilterType == FilterType.Default ? Visibility.Hidden : Visibility.Visible;
                IsEnabledFilter = CanResetFilter == Visibility.Visible;
                RaisePropertyChanged(SelectedFilterPropertyName);
            }
        }
        #endregion
        #region IsEnabledFilterProperty
        public const string IsEnabledFilterPropertyName = "IsEnabledFilter";

        bool isEnabledFilter;

        public bool IsEnabledFilter
        {
            get => isEnabledFilter;

            set
            {
                if (isEnabledFilter == value)
                {
                    return;
                }

                RaisePropertyChanging(IsEnabledFilterPropertyName);
                isEnabledFilter = value;
                RaisePropertyChanged(IsEnabledFilterPropertyName);
            }
        }
        #endregion
        #region CanResetFilterProperty
        public const string CanResetFilterPropertyName = "CanResetFilter";

        Visibility canResetFilter;

        public Visibility CanResetFilter
        {
            get => canResetFilter;

            set
            {
                if (canResetFilter == value)
                {
                    return;
                }

                RaisePropertyChanging(CanResetFilterPropertyName);
                canResetFilter = value;
                RaisePropertyChanged(CanResetFilterPropertyName);
            }
        }
        #endregion

        #region SelectedPresenterProperty
        PresenterType selectedPresenter;

        /// <summary>
        /// Every assignment, even of the current value, runs SetPresenter again. That recomputes
        /// the highlights and panels and retargets the color filter.
        /// </summary>
        public PresenterType SelectedPresenter
        {
            get => selectedPresenter;

            set
            {
                selectedPresenter = value;
                SetPresenter(value);
            }
        }

        /// <summary>
        /// Shows exactly one layer as active: red border and visible position panel for that layer,
        /// black border and hidden panel for the other two. With None, all borders are black and
        /// all position panels are hidden. At the end it retargets the color filter, so a layer
        /// change also changes where filters apply when apply-to-all is off.
        /// </summary>
        void SetPresenter(PresenterType presenter)
        {
            selectedPresenter = presenter;

            switch (presenter)
            {
                case PresenterType.Overlay:
                    SelectedSettings = Resources.DesignOverlaySettings;
                    break;
                case PresenterType.Symbol:
                    SelectedSettings = Resources.DesignSymbolSettings;
                    break;
                case PresenterType.Background:
                    SelectedSettings = Resources.DesignBackgroundSettings;
                    break;
            }

            OverlaySymbolBorderBrush = presenter == PresenterType.Overlay ? Brushes.Red : Brushes.Black;
            SymbolBorderBrush = presenter == PresenterType.Symbol ? Brushes.Red : Brushes.Black;
            BackgroundSymbolBorderBrush = presenter == PresenterType.Background ? Brushes.Red : Brushes.Black;
            OverlayPositionSettingVisibility = presenter == PresenterType.Overlay ? Visibility.Visible : Visibility.Hidden;
            // This line depends on the overlay type, not on the presenter argument.
            OverlayTextSettingsVisibility = SelectedOverlayType == OverlayType.Text ? Visibility.Visible : Visibility.Hidden;
            SymbolPositionSettingVisibility = presenter == PresenterType.Symbol ? Visibility.Visible : Visibility.Hidden;
            BackgroundPositionSettingVisibility = presenter == PresenterType.Background ? Visibility.Visible : Visibility.Hidden;

            SetNewFilterColorTarget();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Every command getter builds a new RelayCommand on each read. This one opens a naming
        /// dialog that is given the current filter names as UniqueNames. On confirmation it creates
        /// a User filter and appends it to the shared list. Selecting the new filter saves the
        /// previous one if that one was editable. Any exception in the handler is caught and
        /// discarded.
        /// </summary>
        public ICommand ClickButtonAddFilter
        {
            get
            {
                return new RelayCommand<RoutedEventArgs>(
                    e =>
                    {
                        try
                        {
                            AddElement elementWindow = new AddElement(e.Source as FrameworkElement) { ElementTitle = Resources.Filter_Add, UniqueNames = Filters.Select(f => f.Name).ToList() };
                            bool? result = elementWindow.ShowDialog();

                            // A null result from ShowDialog counts as cancel, just like false.
                            if (!result.HasValue || !result.Value)
                            {
                                return;
                            }

                            FilterItem filter = FilterItem.Create(FilterType.User, elementWindow.ElementName);
                            Filters.Add(filter);
                            SelectedFilter = filter;
                        }
                        catch
                        {
                            // ignored
                        }
                    });
            }
        }
        public ICommand ClickButtonRemoveFilter
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Default filters and filters of type CreatedByFilter are refused with an
                        // OK-only message. Only user filters reach the yes/no confirmation.
                        if (SelectedFilter.FilterType == FilterType.Default || SelectedFilter.FilterType == FilterType.CreatedByFilter)
                        {
                            new Ask(null, Resources.Design_CannotRemoveDefaultFilter, Resources.Design_RemoveFilter, MessageBoxButton.OK).ShowDialog();
                            return;
                        }

                        Ask ask = new Ask(null, Resources.DesignAskReallyWantToRemoveFilter, Resources.Design_RemoveFilter, MessageBoxButton.YesNo);

                        bool? result = ask.ShowDialog();

                        if (!result.HasValue || !result.Value)
                        {
                            return;
                        }

                        // The reference is captured before the collection removal, so Remove is
                        // still called on the filter that was selected.
                        FilterItem filterToRemove = SelectedFilter;
                        Filters.Remove(SelectedFilter);
                        filterToRemove.Remove();

                        // Afterwards the selection always moves to the first filter in the list.
                        SelectedFilter = Filters[0];
                    });
            }
        }
        /// <summary>
        /// This command and the active-layer command write IsApplyFilterToAll, whose setter ignores
        /// unchanged values.
        /// </summary>
        public ICommand ClickButtonApplyFilterToAllLayers
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        IsApplyFilterToAll = true;
                    });
            }
        }
        public ICommand ClickButtonApplyFilterToActiveLayer
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        IsApplyFilterToAll = false;
                    });
            }
        }
        public ICommand ClickButtonDisableAllFilters
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // This confirmation uses the standard MessageBox with an empty caption,
                        // unlike the Ask dialog used by the other filter commands. Any answer
                        // other than Yes leaves the filters alone.
                        if (MessageBox.Show(Resources.DesignAskDisableAllColorFilters, "", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                        ColorActionItem.DisableAll();
                    }
                    );
            }
        }
        public ICommand ClickButtonResetAllFilters
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        Ask ask = new Ask(null, Resources.DesignAskResetAllColorFilters, Resources.Filter_ResetAllFilters, MessageBoxButton.YesNo);

                        bool? result = ask.ShowDialog();

                        if (!result.HasValue || !result.Value)
                        {
                            return;
                        }

                        ColorActionItem.ResetAll();
                    }
                    );
            }
        }

        /// <summary>
        /// These reset commands set the layer's background brush to null, the same value it has
        /// before anything is chosen.
        /// </summary>
        public ICommand OverlayResetColorSelection
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        OverlaySymbolBackgroundColor = null;
                    });
            }
        }
        public ICommand SymbolResetColorSelection
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SymbolBackgroundColor = null;
                    });
            }
        }
        public ICommand BackgroundSymbolResetColorSelection
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        BackgroundSymbolBackgroundColor = null;
                    });
            }
        }

        /// <summary>
        /// Raises a GetTextFromTextBox event for "OverlayText", then takes whatever the handler put
        /// in Value. A value that is not a string, or no value, sets OverlayText to null.
        /// </summary>
        public ICommand KeyUpOverlayText
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        VmEventArgs e = new VmEventArgs(VmEventAction.GetTextFromTextBox, "OverlayText");
                        OnVmEvent(e);

                        OverlayText = e.Value as string;
                    });
            }
        }

        /// <summary>
        /// These three buttons make a layer active through SelectedPresenter, so clicking an
        /// already active layer still refreshes its settings.
        /// </summary>
        public ICommand ClickOverlaySymbolButton
        {
            get
            {
                return new RelayCommand(() => SelectedPresenter = PresenterType.Overlay);
            }
        }
        public ICommand ClickSymbolButton
        {
            get
            {
                return new RelayCommand(() => SelectedPresenter = PresenterType.Symbol);
            }
        }
        public ICommand ClickBackgroundSymbolButton
        {
            get
            {
                return new RelayCommand(() => SelectedPresenter = PresenterType.Background);
            }
        }
        /// <summary>
        /// Steps the index down by one. The SymbolIndex setter ignores the step when it would leave
        /// the valid range.
        /// </summary>
        public ICommand ClickButtonPrevious
        {
            get
            {
                return new RelayCommand(() =>
                {
                    --SymbolIndex;
                });
            }
        }
        public ICommand ClickButtonNext
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ++SymbolIndex;
                });
            }
        }
        public ICommand ClickButtonOverlaySymbolSearch
        {
            get
            {
                return new RelayCommand(
                () =>
                {
                    // When decrypt is set, the view gets null instead of the current overlay
                    // symbol. The getter read here may lazily reload it from OverlaySymbolFile.
                    IconItem iconItem = OverlaySymbolDecrypt ? null : OverlaySymbol;
                    VmEventArgs vmEvent = new VmEventArgs(VmEventAction.BrowseOverlaySymbol, iconItem);
                    OnVmEvent(vmEvent);
                    switch (vmEvent.Value)
                    {
                        case null:
                            {
                                break;
                            }
                        // Only an IconItem result is applied, and its path is stored before the
                        // item so the lazy getter and the file stay in step. A null result, or any
                        // other type, leaves the overlay unchanged.
                        case IconItem _:
                            iconItem = vmEvent.Value as IconItem;
                            OverlaySymbolFile = iconItem.Path;
                            OverlaySymbol = iconItem;
                            break;
                    }
                });
            }
        }
        public ICommand ClickButtonBackgroundSymbolSearch
        {
            get
            {
                return new RelayCommand(
                () =>
                {
                    IconItem iconItem = BackgroundSymbolDecrypt ? null : BackgroundSymbol;
                    VmEventArgs vmEvent = new VmEventArgs(VmEventAction.BrowseBackgroundButton, iconItem);
                    OnVmEvent(vmEvent);
                    switch (vmEvent.Value)
                    {
                        case null:
                            {
                                break;
                            }
                        // Applies the same path-then-item order as the overlay browse.
                        case IconItem _:
                            iconItem = vmEvent.Value as IconItem;
                            BackgroundSymbolFile = iconItem.Path;
                            BackgroundSymbol = iconItem;
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Holds the anchor of the current drag. It is set on mouse down and moved forward on each
        /// drag step, relative to the event's source element.
        /// </summary>
        Point mouseStartPos;

        public ICommand OnMouseDown
        {
            get
            {
                return new RelayCommand<MouseButtonEventArgs>(
                    e =>
                    {
                        // Only left-button presses count, and only while some layer is active.
                        if (e.LeftButton != MouseButtonState.Pressed || SelectedPresenter == PresenterType.None)
                        {
                            return;
                        }

                        mouseStartPos = e.MouseDevice.GetPosition(e.Source as IInputElement);
                    }
                );
            }
        }
        /// <summary>
        /// Each step adds the movement since the last step to the active layer's offset and then
        /// moves the anchor. For example, with the anchor at (10, 10) and the pointer at (15, 12),
        /// the active layer's offsets grow by 5 and 2, and the anchor becomes (15, 12).
        /// </summary>
        public ICommand OnMouseMove
        {
            get
            {
                return new RelayCommand<MouseEventArgs>(
                    e =>
                    {
                        if (e.LeftButton != MouseButtonState.Pressed || SelectedPresenter == PresenterType.None)
                        {
                            return;
                        }

                        Point mousePos = e.MouseDevice.GetPosition(e.Source as IInputElement);

                        // A zero movement returns early, so the event is not marked handled.
                        if (mousePos == mouseStartPos)
                        {
                            return;
                        }

                        Vector diff = mousePos - mouseStartPos;

                        mouseStartPos = mousePos;

                        switch (SelectedPresenter)
                        {
                            case PresenterType.Overlay:
                                OverlayPositionOffsetX += diff.X;
                                OverlayPositionOffsetY += diff.Y;
                                break;
                            case PresenterType.Symbol:
                                SymbolPositionOffsetX += diff.X;
                                SymbolPositionOffsetY += diff.Y;
                                break;
                            case PresenterType.Background:
                                BackgroundPositionOffsetX += diff.X;
                                BackgroundPositionOffsetY += diff.Y;
                                break;
                        }

                        e.Handled = true;
                    }
                );
            }
        }
        /// <summary>
        /// The handler does nothing on mouse up. The anchor stays where the last drag step left it
        /// until the next press resets it.
        /// </summary>
        public ICommand OnMouseUp
        {
            get
            {
                return new RelayCommand<MouseButtonEventArgs>(
                    e =>
                    {
                    }
                );
            }
        }
        #endregion

        #region Creates

        /// <summary>
        /// Builds an IconItem for the given XAML path; an empty path gives one without a path. Both
        /// lazy symbol getters come here whenever their cached item is missing or has no path.
        /// </summary>
        IconItem CreateIconWithMetadata(string filename, bool decrypt)
        {
            return IconItemFileLoader.ParseIconItemFile(filename);
        }
        #endregion
    }
}
