/*
 * Pairs an ExportFormat value with a name, so a list of these can show export formats by name
 * while the chosen item still carries the enum value. Both properties are plain fields with no
 * change notification, so edits made after binding are not pushed to the view.
 */
using XAMLIconStudio.ViewModel.Enums;

namespace XAMLIconStudio.ViewModel.Items
{
    public class ExportFormatItem
    {
        #region Constructor

        public ExportFormatItem(ExportFormat format, string name)
        {
            Format = format;
            Name = name;
        }

        #endregion

        #region Properties

        #region Format

        private ExportFormat _format;

        /// <summary>
        /// Sets and gets the Format property.
        /// </summary>
        public ExportFormat Format
        {
            get
            {
                return _format;
            }

            set
            {
                _format = value;
            }
        }

        #endregion

        #region Name

        private string _name;

        /// <summary>
        /// Sets and gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }
        #endregion

        #endregion
    }
}
