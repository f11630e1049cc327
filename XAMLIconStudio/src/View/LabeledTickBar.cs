/*
 * Draws a text label above each whole-number step of the range, then, unless TickPlacement is
 * None, the base tick marks shifted 4 units down. Labels come from the comma-separated TickLabels
 * string and are matched to steps by position.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace XAMLIconStudio.View
{
    public class LabeledTickBar : TickBar
    {
        public static readonly DependencyProperty TickLabelsProperty = DependencyProperty.Register("TickLabels", typeof(string), typeof(LabeledTickBar), new PropertyMetadata(null));
        public static readonly DependencyProperty TickPlacementProperty = DependencyProperty.Register("TickPlacement", typeof(TickPlacement), typeof(LabeledTickBar), new PropertyMetadata(TickPlacement.None));

        public LabeledTickBar()
        {
        }

        public string TickLabels
        {
            get { return (string)this.GetValue(TickLabelsProperty); }
            set { this.SetValue(TickLabelsProperty, value); }
        }

        public TickPlacement TickPlacement
        {
            get { return (TickPlacement)this.GetValue(TickPlacementProperty); }
            set { this.SetValue(TickPlacementProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // A null TickLabels gives no labels. Empty entries are dropped, so "a,,b" gives two
            // labels and later labels shift one tick left.
            string labels = TickLabels ?? string.Empty;
            var labelList = new List<string>(labels.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));

            // Get Dimension
            Size size = new Size(ActualWidth, ActualHeight);

            // Difference between Max and Min for calculation purpose
            double scopeDifference = (this.Maximum - this.Minimum);

            // Reserved Space on the left and the right
            double halfReservedSpace = this.ReservedSpace * 0.5;

            // Remove ReservedSpace from total
            size.Width = size.Width - this.ReservedSpace;

            // Calc the distance between the Ticks
            double tickDistance = size.Width / scopeDifference;

            // Index into labelList, advanced once per step.
            int i = 0;
            // Runs once per whole unit from 0 up to Maximum minus Minimum. For example, Minimum 0
            // and Maximum 4 give five passes, for values 0 to 4, and a range of 2.5 gives three
            // passes.
            for (double value = 0; value <= scopeDifference; value++)
            {
                string text;
                try
                {
                    text = labelList[i];
                }
                catch (ArgumentOutOfRangeException)
                {
                    // A step with no label left in the list still draws, but with empty text.
                    text = "";
                }

                // Font, size, white brush and en-us culture are fixed here and do not follow the
                // control's own font or foreground.
                var formattedText = new FormattedText(text,
                   System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                   new Typeface("Segoe UI"), 12, Brushes.White);

                // Centres the text on its tick. For example, ActualWidth 208 and ReservedSpace 8
                // leave 200, and a range of 4 gives tickDistance 50. Value 2 then sits at 104
                // minus half the text width. A y of -10 places the text above the bar's top edge.
                dc.DrawText(formattedText, new Point(tickDistance * value + halfReservedSpace - formattedText.Width / 2, -10));

                i++;
            }

            // This class's own TickPlacement property is used only as an on/off switch. With None,
            // only the labels are drawn.
            if (TickPlacement != TickPlacement.None)
            {
                var translateTransform = new TranslateTransform(0, 4);
                // The pushed shift moves the base ticks 4 units down, below the labels.
                dc.PushTransform(translateTransform);
                base.OnRender(dc);
            }
        }
    }
}
