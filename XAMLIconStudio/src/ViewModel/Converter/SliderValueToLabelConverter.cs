/*
 * Turns a slider value into a label picked from a colon-separated list. When the value is
 * fractional, it interpolates numerically between two neighbouring labels.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace XAMLIconStudio.ViewModel.Converter
{
    internal class SliderValueToLabelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() != 2 ||
                values.Any(v => v == null) ||
                !(values[0] is double) ||
                !(values[1] is string))
            {
                return Binding.DoNothing;
            }

            double val = (double)values[0];
            int valInt = (int)val;
            // RemoveEmptyEntries drops empty segments, so "16::32" yields two labels and takes
            // only two indexes.
            string[] splitter = ((string)values[1]).Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

            var labels = new System.Collections.Generic.List<string>(splitter);

            // The integer part indexes the list, and past its end the label is empty. With
            // "16:32:48", a value of 2 gives "48" and 3 gives an empty string.
            string label1 = valInt < labels.Count ? labels[valInt] : string.Empty;

            if (val % 1 == 0) return label1;

            valInt++;
            string label2 = valInt < labels.Count ? labels[valInt] : string.Empty;

            // A fraction beyond the last label falls back to the lower label.
            if (String.IsNullOrEmpty(label2)) return label1;

            // A fractional value needs both neighbouring labels to be integers and lies between
            // them. Example: 1.5 gives 32 + (48 - 32) * 0.5 = 40.
            int label1Int = int.Parse(label1);
            int label2Int = int.Parse(label2);
            val = label1Int + (label2Int - label1Int) * (val % 1);

            // Convert.ToString formats the number with the current culture.
            return System.Convert.ToString(val);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
