/*
 * Keeps a Label value in step with the slider: each change of Value, and each change of Labels, is
 * passed with the Labels string through SliderValueToLabelConverter, and the string it returns is
 * parsed into Label. LabeledTickBar is only stored here for binding; nothing in this class reads
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using XAMLIconStudio.ViewModel.Converter;

namespace XAMLIconStudio.View
{
    public class LabeledSlider : Slider
    {
        /// <summary>
        /// Raw labels string; the converter receives it alongside the numeric value.
        /// </summary>
        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register("Labels", typeof(string), typeof(LabeledSlider), new PropertyMetadata(null));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(double), typeof(LabeledSlider), new PropertyMetadata(0.0));
        public static readonly DependencyProperty LabeledTickBarProperty =  DependencyProperty.Register("LabeledTickBar", typeof(LabeledTickBar), typeof(LabeledSlider), new PropertyMetadata(null));

        public LabeledSlider()
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            
            switch (e.Property.Name)
            {
                case "Value":
                    // Goes through the Label setter rather than SetValue, so the new slider value
                    // is run through the converter first.
                    this.Label = (double)e.NewValue;
                    break;

                case "Labels":
                    // A new labels string resets Label to what Minimum maps to under that string.
                    this.Label = this.Minimum;
                    break;
                default:
                    break;
            }
        }

        public string Labels
        {
            get { return (string)this.GetValue(LabelsProperty); }
            set { this.SetValue(LabelsProperty, value); }
        }

        public double Label
        {
            get { return (double)this.GetValue(LabelProperty); }
            set
            {
                SliderValueToLabelConverter converter = new SliderValueToLabelConverter();
                // The converter gets the value and the Labels string together in one array.
                var stringValue = (string)converter.Convert(new object[] { value, this.Labels }, typeof(double), null, null);
                // A null or empty result stores 0. Any other result is parsed with the current
                // culture, so a string that is not a number makes double.Parse throw.
                var doubleValue = string.IsNullOrEmpty(stringValue) ? 0 : double.Parse(stringValue);
                this.SetValue(LabelProperty, doubleValue);
            }
        }

        public LabeledTickBar LabeledTickBar
        {
            get { return (LabeledTickBar)this.GetValue(LabeledTickBarProperty); }
            set { this.SetValue(LabeledTickBarProperty, value); }
        }
    }
}
