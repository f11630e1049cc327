/*
 * Represents one icon file. The XAML text is read lazily from Path through IconItemFileLoader and
 * kept in Xaml. Two Viewboxes are built from it and cached: a design box that keeps its Clip and a
 * display box with the Clip removed. Both getters return a box that has no parent, either by
 * detaching the design box from its Canvas or by rebuilding the display box, because a WPF element
 * can sit under only one parent. Clone always builds a new tree from the cached text, and
 * IsSelected is the only property that raises PropertyChanged.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xaml;
using XAMLIconStudio.Utilities;

namespace XAMLIconStudio.ViewModel
{
    public class IconItem : FormItem
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(IconItem));

        private Viewbox _viewboxForDesign;

        #region Constructor

        public IconItem(string path)
        {
            Path = path;
        }

        #endregion

        #region Properties

        #region path

        private string _path;

        /// <summary>
        /// Sets and gets the path property.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                _path = value;
            }
        }

        #endregion

        #region IsSelected

        private bool _isSelected;

        /// <summary>
        /// Sets and gets the IsSelected property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Equal values return early, so bindings are notified only on a real change.
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion

        public bool IsInitialized(bool forDesign)
        {
            // Checks only the cache for the requested mode, so the other box may still be null.
            return (forDesign && _viewboxForDesign != null) || (!forDesign && _viewbox != null);
        }

        public void Init(bool forDesign)
        {
            try
            {
                if (string.IsNullOrEmpty(Xaml))
                {
                    // The file is read only while Xaml is empty, so later calls for either mode
                    // reuse the text already loaded.
                    Xaml = IconItemFileLoader.LoadAndDecode(Path);
                }
                if (string.IsNullOrEmpty(Xaml))
                    return;

                //Clip should only be used if the icon is not visible to the user.
                //As in a Listbox which is in desing_mode
                //if you want to cut off the parts removed from userView to export ist as XAML
                if (forDesign)
                {
                    CreateViewbox(out _viewboxForDesign, Xaml, false);
                }
                else
                    CreateViewbox(out _viewbox, Xaml, true);
            }
            catch (Exception ex)
            {
                // Any load or parse failure is logged and swallowed, and the target field keeps
                // its previous value, so callers see null or the older box.
                _logger.Error("", ex);
            }
        }

        public override Viewbox ViewboxForDesign
        {
            get
            {
                if (string.IsNullOrEmpty(Path))
                {
                    return null;
                }
                if (_viewboxForDesign == null)
                    Init(true);

                if (_viewboxForDesign == null)
                    return null;

                if (_viewboxForDesign.Parent == null)
                {
                    return _viewboxForDesign;
                }
                else
                {
                    // A box that is already placed in the UI is taken out of the Canvas holding
                    // it, so the same cached instance can be added to a new parent.
                    var parent = VisualTreeHelper.GetParent(_viewboxForDesign) as Canvas;
                    parent.Children.Remove(_viewboxForDesign);
                    return _viewboxForDesign;
                }
            }
        }

        public override Viewbox Clone()
        {
            if (string.IsNullOrEmpty(Path))
            {
                return null;
            }

            if (string.IsNullOrEmpty(Xaml))
            {
                Xaml = IconItemFileLoader.LoadAndDecode(Path);
            }
            if (string.IsNullOrEmpty(Xaml))
                return null;

            // Each call builds a new tree; the cached design box stays as it is.
            CreateViewbox(out Viewbox clone, Xaml, true);
            return clone;

        }

        private void CreateViewbox(out Viewbox viewbox, string xaml, bool removeClip = true)
        {
            // This cast throws when the XAML root is not a FrameworkElement, and the exception
            // reaches Init's handler or the caller of Clone.
            var child = (FrameworkElement)XamlServices.Parse(xaml);
            if (child is Viewbox)
            {
                viewbox = (Viewbox)child;
                if (removeClip)
                    viewbox.Clip = null;
                return;
            }
            // A root that is not a Viewbox is wrapped in a new Viewbox sized like the root; if the
            // root sets no Width or Height these values are NaN, and the Viewbox then sizes itself
            // automatically.
            Viewbox parent = new Viewbox();
            parent.Child = child;
            parent.Width = child.Width;
            parent.Height = child.Height;
            viewbox = parent;
            if (removeClip)
                viewbox.Clip = null;
        }

        public override Viewbox Viewbox
        {
            get
            {
                if (string.IsNullOrEmpty(Path))
                {
                    return null;
                }

                // A cached box that is already attached to a parent is not reused; Init replaces
                // it with a new unattached one, and if building fails the attached box is
                // returned.
                if (_viewbox != null && _viewbox.Parent == null)
                {
                    return _viewbox;
                }

                Init(false);

                return _viewbox;
            }
        }
        #endregion
    }
}
