/*
 * Builds an icon as a Viewbox around a 256 by 256 Canvas from 28 bound settings, stacking up to
 * three layers: a background (a cloned button icon or a drawn form), a symbol at z-index 1, and a
 * text or symbol overlay at z-index 2. Each layer's size comes from a percentage slider, and its
 * place comes from an anchor position plus an offset. Its colours come from
 * ColorActionItem.DoActions for its target. RenderSize and ConvertPoint turn size and place into
 * Canvas.Left, Canvas.Top and z-index, and CreateTextLabel measures the overlay text;
 * SliderValueToSizeConverter uses the same size formulas. While the bound index is short of the
 * last of the count, the converter also raises a busy flag on the main view model and queues its
 * reset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using XAMLIconStudio.ViewModel.Enums;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Items;

namespace XAMLIconStudio.ViewModel.Converter
{
    internal class SettingsToIconConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any failed check returns Binding.DoNothing, so the target keeps its previous icon.
            // Slots 0 to 4 must be non-null. Slots 24 and 25 accept only an int or
            // DependencyProperty.UnsetValue, so a null there also rejects the whole set, while the
            // other slots accept null. Values past slot 27 are not checked, which lets the export
            // preview append its size.
            if (values.Count() < 28 ||
                !(values[0] is double) || // OverlaySize
                !(values[1] is double) || // SymbolSize
                !(values[2] is double) || // BackgroundSize
                !(values[3] is int) || //Overlay Type
                !(values[4] is int) || // Background Type
                !(values[5] == null || values[5] is IconItem) || // OverlaySymbol
                !(values[6] == null || values[6] is string) || // Text
                !(values[7] == null || values[7] is IconItem) || // Symbol
                !(values[8] == null || values[8] is IconItem) || // BgButtonForm
                !(values[9] == null || values[9] is FormItem) || // BgDrawForm
                !(values[10] == null || values[10] is Point) || // OverlayPosition
                !(values[11] == null || values[11] is Point) || // SymbolPosition
                !(values[12] == null || values[12] is Point) || // BgPosition
                !(values[13] == null || values[13] is double) || // OverlayOffsetX
                !(values[14] == null || values[14] is double) || // OverlayOffsetY
                !(values[15] == null || values[15] is double) || // SymbolOffsetX
                !(values[16] == null || values[16] is double) || // SymbolOffsetY
                !(values[17] == null || values[17] is double) || // BgOffsetX
                !(values[18] == null || values[18] is double) || // BgOffsetY
                !(values[19] == null || values[19] is SolidColorBrush) || //background
                !(values[20] == null || values[20] is SolidColorBrush) || //border
                !(values[21] == null || values[21] is SolidColorBrush) || //fill
                !(values[22] == null || values[22] is SolidColorBrush) || //overlay
                !(values[23] == null || values[23] is FontItem) ||
                !(values[24] == DependencyProperty.UnsetValue || values[24] is int )||
                !(values[25] == DependencyProperty.UnsetValue || values[25] is int )||
                !(values[26] == null || values[26] is VmMain) ||
                !(values[27] == null || values[27] is bool)
                )
            {
                return Binding.DoNothing;
            }

            try
            {
                // Sliders give percentages, so 50 becomes a scale factor of 0.5.
                double overlaySize = (double)values[0] / 100,
                       symbolSize = (double)values[1] / 100,
                       bgSize = (double)values[2] / 100;

                // Enum.ToObject does not check that the int names a defined member. An undefined
                // value matches no case in the switches below, so that layer is skipped.
                OverlayType overlayType = (OverlayType)Enum.ToObject(typeof(OverlayType), (int)values[3]);
                BackgroundType backgroundType = (BackgroundType)Enum.ToObject(typeof(BackgroundType), (int)values[4]);

                IconItem overlaySymbol = (IconItem)values[5],
                         symbol = (IconItem)values[7],
                         bgButtonForm = (IconItem)values[8];
                FormItem bgDrawForm = (FormItem)values[9];

                // A null position or offset reads as 0.
                Point overlayPosition = (Point)(values[10] ?? new Point()),
                      symbolPosition = (Point)(values[11] ?? new Point()),
                      bgPosition = (Point)(values[12] ?? new Point());
                double  overlayOffsetX = (double)(values[13] ?? 0d),
                        overlayOffsetY = (double)(values[14] ?? 0d),
                        symbolOffsetX = (double)(values[15] ?? 0d),
                        symbolOffsetY = (double)(values[16] ?? 0d),
                        bgOffsetX = (double)(values[17] ?? 0d),
                        bgOffsetY = (double)(values[18] ?? 0d);

                string text = (string)values[6];
                SolidColorBrush backgroundBrush = (SolidColorBrush)values[19],
                                borderBrush = (SolidColorBrush)values[20],
                                fillBrush = (SolidColorBrush)values[21],
                                overlayBrush = (SolidColorBrush)values[22];
                FontItem fontItem = (FontItem)values[23];
                // An unset count reads as 0, and then the busy check below is false for any index
                // of 0 or more.
                int index = values[24] == DependencyProperty.UnsetValue ? 0 : (int)values[24];
                int count = values[25] == DependencyProperty.UnsetValue ? 0 : (int)values[25];
                VmMain vmMain = values[26] as VmMain;

                // The busy flag is raised only while index is before the last of count items. It
                // is not raised again while already set, and clearing it is queued on this
                // thread's dispatcher at ApplicationIdle priority.
                if (vmMain != null && index < count - 1)
                {
                    if (!vmMain.IsBusy)
                    {
                        vmMain.IsBusy = true;
                        var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        // Invoke is synchronous, so the task's thread waits until the dispatcher
                        // reaches ApplicationIdle, after work queued at higher priorities such as
                        // data binding and rendering. For index 3 of count 10 the flag is raised;
                        // for index 9 of count 10 it is not.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                       (Action)(() => vmMain.IsBusy = false));
                        });
                    }
                }

                // A null flag reads as false. The value is kept on this converter instance.
                GrayShades = values[27] != null && (bool)values[27];

                Viewbox rootBox = new Viewbox();
                Canvas mainCanvas = new Canvas { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                rootBox.Child = mainCanvas;
                
                // ConvertPoint's anchors depend on this size: 128 is the centre and 255 the far
                // edge.
                mainCanvas.Height = mainCanvas.Width = 256; // Icons must have a min size of 256!

                // Without a brush, the canvas background stays unset.
                if (backgroundBrush != null)
                    mainCanvas.Background = backgroundBrush;

                // backgroundType picks which item is used; the other one may be set and is then
                // ignored.
                if (bgButtonForm != null || bgDrawForm != null)
                {
                    switch (backgroundType)
                    {
                        case BackgroundType.Button:
                            if (bgButtonForm != null && !string.IsNullOrEmpty(bgButtonForm.Path))
                            {
                                var bgButtonBox = bgButtonForm.GetClonedViewbox(ColorActionTarget.Background);

                                if (bgButtonBox != null)
                                {
                                    ColorActionItem.DoActions(bgButtonBox, ColorActionTarget.Background);

                                    mainCanvas.Children.Add(bgButtonBox);

                                    // A button background keeps the cloned Viewbox's own width and
                                    // height, scaled by bgSize.
                                    RenderSize(bgButtonBox, bgButtonBox.Width, bgButtonBox.Height, bgSize, bgPosition, bgOffsetX, bgOffsetY);
                                }
                            }
                            break;

                        case BackgroundType.Form:
                            if (bgDrawForm != null)
                            {
                                // Only index 0 resets the form before cloning; other indexes clone
                                // it in its current state.
                                if (index == 0)
                                {
                                    bgDrawForm.Reset();
                                }
                                // Each call stores a fresh clone on the FormItem itself, so the
                                // Viewbox placed in this canvas is new, and the item's previous
                                // Viewbox is replaced.
                                bgDrawForm.Viewbox = bgDrawForm.Clone();

                                if (bgDrawForm.Viewbox != null)
                                {
                                    // Recolours every Shape found by walking the clone's
                                    // decorators and panels, before the Viewbox-level colour
                                    // actions run.
                                    AllChildsColor(bgDrawForm.Viewbox, ColorActionTarget.Background);

                                    var bgViewbox = bgDrawForm.Viewbox;
                                    ColorActionItem.DoActions(bgViewbox, ColorActionTarget.Background);
                                    mainCanvas.Children.Add(bgViewbox);

                                    // A drawn form is sized against the 256 canvas rather than its
                                    // own size, so a bgSize of 0.5 gives 128 by 128.
                                    // SliderValueToSizeConverter returns the same size for a
                                    // FormItem.
                                    RenderSize(bgViewbox, mainCanvas.Width, mainCanvas.Height, bgSize, bgPosition, bgOffsetX, bgOffsetY);
                                }
                            }
                            break;
                    }
                }

                if (symbol != null)
                {
                    // A symbol with an empty Path adds no layer.
                    if (!string.IsNullOrEmpty(symbol.Path))
                    {
                        Viewbox symbolBox = symbol.GetClonedViewbox(ColorActionTarget.Symbol);
                        ColorActionItem.DoActions(symbolBox, ColorActionTarget.Symbol);
                        mainCanvas.Children.Add(symbolBox);

                        RenderSize(symbolBox, symbolBox.Width, symbolBox.Height, symbolSize,
                            symbolPosition, symbolOffsetX, symbolOffsetY, 1); // set symbol zindex at 1
                    }
                }

                switch (overlayType)
                {
                    case OverlayType.Text:
                        if (!string.IsNullOrEmpty(text))
                        {
                            // The font size already carries overlaySize, so RenderSize below
                            // scales the label by 1 and keeps its measured size.
                            var label = CreateTextLabel(text, overlaySize, fontItem);
                            ColorActionItem.DoActions(label, ColorActionTarget.Overlay);
                            mainCanvas.Children.Add(label);

                            RenderSize(label, label.Width, label.Height, 1, overlayPosition, overlayOffsetX, overlayOffsetY, 2); // set overlay zindex at 2
                        }
                        break;

                    case OverlayType.Symbol:
                        if (overlaySymbol != null && !string.IsNullOrEmpty(overlaySymbol.Path))
                        {
                            Viewbox overlayBox = overlaySymbol.GetClonedViewbox(ColorActionTarget.Overlay);

                            if (overlayBox != null)
                            {
                                ColorActionItem.DoActions(overlayBox, ColorActionTarget.Overlay);
                                mainCanvas.Children.Add(overlayBox);

                                RenderSize(overlayBox, overlayBox.Width, overlayBox.Height, overlaySize, overlayPosition, overlayOffsetX, overlayOffsetY, 2); // set overlay zindex at 2
                            }
                        }
                        break;
                }

                // Clip the area
                rootBox.Clip = new RectangleGeometry(new Rect(new Size(mainCanvas.Width, mainCanvas.Height)));
                return rootBox;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets FontSize to 256 times textSize, but never below 8, so 0.25 gives 64 and 0.02 gives
        /// 8 instead of 5.12. The label's size is its text measured with the chosen family, style
        /// and weight, plus 10 in both width and height. Without a FontItem, the label's default
        /// font is measured.
        /// </summary>
        public static Label CreateTextLabel(string content, double textSize, FontItem fontItem)
        {
            var label = new Label
            {
                Content = content,
                Foreground = ColorActionItem.DoActions(Brushes.Black, ColorActionTarget.Overlay),
                FontSize = Math.Max(8, 256 * textSize)
            };

            if (fontItem != null)
            {
                label.FontFamily = fontItem.FontFamily;
                label.FontStyle = fontItem.FontStyle;
                label.FontWeight = fontItem.FontWeight;
            }

            Typeface typeface = new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch);
            FormattedText formattedText = new FormattedText(content, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                label.FontSize, label.Foreground);

            label.Width = formattedText.Width + 10; // add small padding
            label.Height = formattedText.Height + 10;

            return label;
        }

        /// <summary>
        /// Re-measures an existing label the same way CreateTextLabel does. Content that is not a
        /// non-empty string leaves the size unchanged.
        /// </summary>
        private void SetLabelSize(Label label)
        {
           string content = label.Content as string;

            if (string.IsNullOrEmpty(content))
                return;

            Typeface typeface = new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch);
            FormattedText formattedText = new FormattedText(content, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                label.FontSize, label.Foreground);

            label.Width = formattedText.Width + 10; // add small padding
            label.Height = formattedText.Height + 10;
        }


        /// <summary>
        /// Set on each Convert call from slot 27.
        /// </summary>
        private bool GrayShades { get; set; }

        /// <summary>
        /// Walks a panel's children. A decorator is unwrapped to its child, a nested panel recurses
        /// here, and other children go to the FrameworkElement overload, which skips those that are
        /// not FrameworkElements as null.
        /// </summary>
        private void AllChildsColor(Panel panel, ColorActionItem settings, ColorActionTarget preferredTarget)
        {
            foreach (var child in panel.Children)
            {
                if (child is Decorator)
                {
                    // try decoratos first!
                    AllChildsColor((child as Decorator).Child as FrameworkElement, preferredTarget);
                }
                else
                {
                    if (child is Panel)
                    {
                        AllChildsColor(child as Panel, settings, preferredTarget);
                    }
                    else
                        AllChildsColor(child as FrameworkElement, preferredTarget);
                }

            }
        }

        /// <summary>
        /// Stops at null, unwraps decorators (a Viewbox is one) and descends into panels. It
        /// applies FormItem.DoColorAction to each Shape leaf and leaves other leaf elements alone.
        /// </summary>
        private void AllChildsColor(FrameworkElement element, ColorActionTarget preferredTarget)
        {
            if (element == null)
                return;

            if (element is Decorator)
            {
                AllChildsColor((element as Decorator).Child as FrameworkElement, preferredTarget);
                return;
            }

            if (element is Panel)
            {
                AllChildsColor(element as Panel, null, preferredTarget);
                return;
            }

            if (element is Shape)
            {
                var shape = element as Shape;
                FormItem.DoColorAction(shape, preferredTarget);
            }
        }

        /// <summary>
        /// Scales the given base width and height, then places the element on both axes with
        /// ConvertPoint using the scaled size. The z-index defaults to 0, which the background
        /// layer uses.
        /// </summary>
        private void RenderSize(FrameworkElement element, double width, double height, 
                                double scale, Point position, double offsetX, double offsetY, int zindex = 0)
        {
            element.Width = width * scale;
            element.Height = height * scale;

            element.SetValue(Canvas.LeftProperty, ConvertPoint(element.Width, position.X, offsetX));
            element.SetValue(Canvas.TopProperty, ConvertPoint(element.Height, position.Y, offsetY));
            element.SetValue(Panel.ZIndexProperty, zindex);
        }

        /// <summary>
        /// Maps an anchor position to a Canvas coordinate: 0 puts the near edge at the offset, 128
        /// centres the element, and any other value aligns its far edge with 255. For size 64 and
        /// offset 10, the results are 10, 106 and 201.
        /// </summary>
        public static double ConvertPoint(double size, double pos, double offset)
        {
            // The comparisons are exact, so a position such as 127.9 falls through to the far-edge
            // case.
            if (pos.Equals(0d))
                return offset;

            if (pos.Equals(128d))
                return 128d + offset - size / 2;

            return 255d + offset - size;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
