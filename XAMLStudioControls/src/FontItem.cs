using System.Windows;
using System.Windows.Media;

namespace XAMLStudioControls.Items
{
    /// <summary>
    /// The font of an overlay text.
    /// </summary>
    public class FontItem
    {
        /// <summary>
        /// Starts with Segoe UI, normal style and weight.
        /// </summary>
        public FontItem()
        {
            FontFamily = new FontFamily("Segoe UI");
            FontStyle = FontStyles.Normal;
            FontWeight = FontWeights.Normal;
        }

        public FontFamily FontFamily { get; set; }

        public FontStyle FontStyle { get; set; }

        public FontWeight FontWeight { get; set; }
    }
}
