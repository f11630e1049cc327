/*
 * Holds an icon's XAML text and a Viewbox built from it, and makes recolored copies of that
 * Viewbox. GetClonedViewbox gets a fresh tree from Clone, then ClearViewboxColors walks it through
 * decorator children and panel children down to shapes. At each shape, DoColorAction passes every
 * non-null Fill and Stroke to ColorActionItem.DoActions with the given target. Because the work is
 * done on a clone, the Viewbox held in the Viewbox property is never touched. Subclasses override
 * Clone, Viewbox and ViewboxForDesign to supply their own trees, and the base design box is always
 * null.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xaml;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Items;

namespace XAMLIconStudio.ViewModel
{
    public class FormItem : INotifyPropertyChanged
    {
        protected Viewbox _viewbox;

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        #region AppliedColor

        private SolidColorBrush _appliedColor;

        /// <summary>
        /// Sets and gets the AppliedColor property.
        /// </summary>
        public SolidColorBrush AppliedColor
        {
            get
            {
                return _appliedColor;
            }

            set
            {
                _appliedColor = value;
            }
        }

        #endregion

        #region Xaml

        private string _xaml;

        /// <summary>
        /// Sets and gets the Xaml property.
        /// </summary>
        public string Xaml
        {
            get
            {
                return _xaml;
            }

            set
            {
                _xaml = value;
            }
        }

        #endregion

        public virtual Viewbox Viewbox
        {
            get
            {
                return _viewbox;
            }
            set
            {
                _viewbox = value;
            }
        }
        #endregion

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed on another thread
        /// between the null check and the call cannot turn the call into a null dereference.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Thread-safe
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual Viewbox Clone()
        {
            if (string.IsNullOrEmpty(Xaml))
                return null;

            // XamlServices.Parse returns an object, and this cast throws InvalidCastException when
            // the XAML root is not a Viewbox.
            return (Viewbox)XamlServices.Parse(Xaml);
        }

        public void Reset()
        {
        }

        public virtual Viewbox ViewboxForDesign
        {
            get
            {
                return null;
            }
        }

        public Viewbox GetClonedViewbox(ColorActionTarget target)
        {
            // Clone here and in IconItem builds a new tree on each call, so the color actions
            // below never change a Viewbox that is already displayed.
            var viewbox = Clone();

            if (viewbox == null)
                return null;

            ClearViewboxColors(viewbox, target);
            return viewbox;
        }

        private void ClearViewboxColors(FrameworkElement parent, ColorActionTarget target)
        {
            if (parent == null)
                return;

            // A Viewbox is itself a Decorator, so the root enters here and the walk goes on with
            // its single child; a child that is not a FrameworkElement becomes null and ends that
            // branch.
            if (parent is Decorator)
            {
                ClearViewboxColors((parent as Decorator).Child as FrameworkElement, target);
            }
            else if (parent is Panel)
            {
                // The argument's static type is Panel, so this picks the Panel overload instead of
                // recursing into this method.
                ClearViewboxColors(parent as Panel, target);
            }
            else if (parent is Shape)
            {
                var shape = (Shape)parent;
                DoColorAction(shape, target);
            }
        }

        private void ClearViewboxColors(Panel panel, ColorActionTarget target)
        {
            foreach (var child in panel.Children)
            {
                if (child is Decorator)
                {
                    ClearViewboxColors((child as Decorator).Child as FrameworkElement, target);
                }
                else if (child is Panel)
                {
                    ClearViewboxColors(child as Panel, target);
                }
                else
                {
                    // Everything else, including shapes, goes back to the FrameworkElement
                    // overload, where shapes are recolored and other element types are left as
                    // they are.
                    ClearViewboxColors(child as FrameworkElement, target);
                }
            }
        }

        public static void DoColorAction(Shape shape, ColorActionTarget target)
        {
            // Null brushes are skipped, so a shape that has only a Fill gets only its Fill
            // replaced by the result of DoActions.
            if (shape.Fill != null)
            {
                shape.Fill = ColorActionItem.DoActions(shape.Fill, target);
            }
            if (shape.Stroke != null)
            {
                shape.Stroke = ColorActionItem.DoActions(shape.Stroke, target);
            }
        }
    }
}
