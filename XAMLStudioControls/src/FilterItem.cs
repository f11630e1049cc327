/*
 * Stores and restores named color-filter presets as XML files in a folder under the local
 * application data directory. The static Filters property scans that folder once and caches the
 * result. If no default preset file is found, it first creates one from a template that sits
 * beside the executable. Activate reads each target's rows from a preset file and pushes them into
 * the shared ColorActionItem groups, and Save reads those groups back into the file. Both switch
 * ColorActionItem.CurrentTarget for each target and then restore it. A private FilterDocument
 * wraps the XML and finds each row by the value of its first attribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using XAMLStudioControls.Enums;
using XAMLIconStudio.ViewModel.Enums;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Linq;
using XAMLStudioControls.Config;

namespace XAMLStudioControls.Items
{
    /// <summary>
    /// Class to hold the name of the filter with the filterType
    /// </summary>
    public class FilterItem
    {
        #region .: Static :.

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(FilterItem));
        /// <summary>
        /// Filled on the first read of Filters; nothing in this class clears or updates it, so
        /// presets created by Create or deleted by Remove later are not reflected in it.
        /// </summary>
        private static ObservableCollection<FilterItem> filters;
        /// <summary>
        /// Rebuilt on every access, creating the folder when it is missing, so callers can read or
        /// write presets without checking that the folder exists.
        /// </summary>
        private static string FilterDirectory { get { var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), XAMLStudioControls.Config.Folders.CustomFiltersDir); if (!Directory.Exists(path)) { Directory.CreateDirectory(path); } return path; } }
        #endregion

        /// <summary>
        /// Init first copies the template into place if no file with this name exists yet. The file
        /// is then loaded, stamped with the type and saved. If the copy failed and was only logged,
        /// GetDocument throws here because XDocument.Load cannot find the file.
        /// </summary>
        public static FilterItem Create(FilterType filterType, string name)
        {
            FilterItem item = new FilterItem(filterType, name);
            item.Init();
            FilterDocument document = item.GetDocument();
            // Stored as an int so that Create(string) can read it back through the indexer's int
            // parsing; if the template has no FilterType row, the write is ignored and the type is
            // not persisted.
            document[Names.FilterType] = (int)item.FilterType;
            document.Save(item.FullName);
            return item;
        }

        /// <summary>
        /// Loads an existing preset only and never copies the template, so a missing file makes
        /// GetDocument throw.
        /// </summary>
        public static FilterItem Create(string name)
        {
            FilterItem item = new FilterItem(name);
            FilterDocument document = item.GetDocument();
            // A missing row gives null and text that is not an int comes back as a string;
            // Enum.ToObject throws in both cases, which Filters catches and logs.
            item.FilterType = (FilterType)Enum.ToObject(typeof(FilterType), document[Names.FilterType, typeof(int)]);
            return item;
        }

        /// <summary>
        /// Get a collection of FilterItems with FilterTypes
        /// </summary>
        public static ObservableCollection<FilterItem> Filters
        {
            get
            {
                if (filters == null)
                {
                    filters = new ObservableCollection<FilterItem>();

                    // Extensions are stripped so that each entry is a preset name that FullName
                    // can turn back into the same path.
                    var names = Directory.GetFiles(FilterDirectory, XAMLStudioControls.Config.Folders.FilterFilePattern).Select(Path.GetFileNameWithoutExtension).ToList();

                    // Names already carry no directory, so Path.GetFileName leaves them unchanged.
                    // When the default is absent it is created first and so heads the list;
                    // because names was collected before it was created, it is not added a second
                    // time by the loop.
                    if (names.All(n => Path.GetFileName(n) != XAMLStudioControls.Config.Names.DefaultFilterName))
                    {
                        filters.Add(Create(FilterType.System, XAMLStudioControls.Config.Names.DefaultFilterName));
                    }

                    foreach (string s in names)
                    {
                        // An unreadable preset file is logged and left out of the list.
                        try
                        {
                            filters.Add(Create(s));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("", ex);
                        }
                    }
                }

                return filters;
            }
        }

        #region .: Properties :.

        /// <summary>
        /// Get or Set the type
        /// </summary>
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Get or Set the name
        /// </summary>
        public string Name { get; set; }

        #endregion.: Properties :.

        #region .: Private Ctor :.

        /// <summary>
        /// Private ctor
        /// </summary>
        private FilterItem(FilterType filterType, string name)
        {
            FilterType = filterType;
            Name = name;
        }
        /// <summary>
        /// FilterType keeps its default value until Create(string) reads it from the file.
        /// </summary>
        private FilterItem(string name)
        {
            Name = name;
        }
        #endregion.: Private Ctor :.

        #region .: Public functions :.

        /// <summary>
        /// Deletes only the file; an item already in the cached Filters collection stays there.
        /// </summary>
        public void Remove()
        {
            System.IO.File.Delete(FullName);
        }
        /// <summary>
        /// Set current settings from the file
        /// </summary>
        public void Activate()
        {
            FilterDocument document = GetDocument();
            // SetColorActionValues reaches each target's groups by switching the shared
            // CurrentTarget before calling ColorActionItem.Get, so the caller's selection is saved
            // here and put back afterwards.
            var previousTarget = ColorActionItem.CurrentTarget;
            // Targets are applied one after another. A failure in one target is logged inside
            // SetColorActionValues and does not stop the later targets.
            SetColorActionValues(document, ColorActionTarget.All);
            SetColorActionValues(document, ColorActionTarget.Background);
            SetColorActionValues(document, ColorActionTarget.Symbol);
            SetColorActionValues(document, ColorActionTarget.Overlay);
            ColorActionItem.CurrentTarget = previousTarget;
        }

        /// <summary>
        /// Save current settings to the file
        /// </summary>
        public void Save()
        {
            FilterDocument document = GetDocument();
            var previousTarget = ColorActionItem.CurrentTarget;
            SaveColorActionValues(document, ColorActionTarget.All);
            SaveColorActionValues(document, ColorActionTarget.Background);
            SaveColorActionValues(document, ColorActionTarget.Symbol);
            SaveColorActionValues(document, ColorActionTarget.Overlay);
            // The file is written even if a target failed partway, so that target's rows may mix
            // new and old values.
            document.Save(FullName);
            ColorActionItem.CurrentTarget = previousTarget;
        }


        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Identity rests on Name alone, compared ordinally and case-sensitively; two items with
        /// different FilterType but the same name are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var s = obj as FilterItem;
            if (s == null)
                return false;

            return s.Name.Equals(Name);
        }

        /// <summary>
        /// Hashes the same field Equals compares, so equal items always share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        #endregion.: Public functions :.

        #region .: Private functions :.

        /// <summary>
        /// The casts unbox the indexer's result. A missing row (null) or text that does not parse
        /// (a string) makes a cast throw, and the catch then leaves this target's later groups with
        /// their previous values.
        /// </summary>
        private void SetColorActionValues(FilterDocument d, ColorActionTarget item)
        {
            try
            {

                ColorActionItem.CurrentTarget = item;
                // The target's enum name, for example Background, fills the TargetPrefix format,
                // so each target has its own set of row keys in the same file.
                var prefix = string.Format(XAMLStudioControls.Config.Names.TargetPrefix, Enum.GetName(typeof(ColorActionTarget), item));
                var cai = ColorActionItem.Get(ColorActionGroup.IsColoring);
                cai.IsEnabled = (bool)d[prefix + Names.IsColoringEnabled, typeof(bool)];
                cai.Action = ConvertColorAction(d[prefix + Names.ColoringAction, typeof(int)]);
                // A missing color row reads as null, which ConvertStringToColor turns into
                // Transparent instead of throwing.
                cai.CustomColor = ConvertStringToColor((string)d[prefix + Names.ColoringColor, typeof(string)]);
                cai = ColorActionItem.Get(ColorActionGroup.IsColorChange);
                cai.IsEnabled = (bool)d[prefix + Names.IsColorChangeEnabled, typeof(bool)];
                cai.Action = ConvertColorAction(d[prefix + Names.ColorChangeAction, typeof(int)]);
                cai = ColorActionItem.Get(ColorActionGroup.IsColorShift);
                cai.IsEnabled = (bool)d[prefix + Names.IsColorShiftEnabled, typeof(bool)];
                cai.Red = (int)d[prefix + Names.ColorShiftRed, typeof(int)];
                cai.Green = (int)d[prefix + Names.ColorShiftGreen, typeof(int)];
                cai.Blue = (int)d[prefix + Names.ColorShiftBlue, typeof(int)];
                cai = ColorActionItem.Get(ColorActionGroup.IsColorOption);
                cai.IsEnabled = (bool)d[prefix + Names.IsColorOptionEnabled, typeof(bool)];
                cai.Action = ConvertColorAction(d[prefix + Names.ColorOptionAction, typeof(int)]);

                cai = ColorActionItem.Get(ColorActionGroup.IsContrastBrightness);
                cai.IsEnabled = (bool)d[prefix + Names.IsContrastBrightnessEnabled, typeof(bool)];
                cai.IsContrast = (bool)d[prefix + Names.IsContrast, typeof(bool)];
                cai.Contrast = (double)d[prefix + Names.ContrastValue, typeof(double)];
                cai.IsBrightness = (bool)d[prefix + Names.IsBrightness, typeof(bool)];
                cai.Brightness = (double)d[prefix + Names.BrightnessValue, typeof(double)];

                cai = ColorActionItem.Get(ColorActionGroup.IsHSL);
                cai.IsEnabled = (bool)d[prefix + Names.IsHSLEnabled, typeof(bool)];
                cai.Hue = (double)d[prefix + Names.HueValue, typeof(double)];
                cai.Saturation = (double)d[prefix + Names.SaturationValue, typeof(double)];
                cai.Luminance = (double)d[prefix + Names.LuminanceValue, typeof(double)];

                cai = ColorActionItem.Get(ColorActionGroup.IsShadow);
                cai.IsEnabled = (bool)d[prefix + Names.IsShadowEnabled, typeof(bool)];
                cai.ShadowDirection = (double)d[prefix + Names.ShadowDirectionValue, typeof(double)];
                cai.ShadowColor = ConvertStringToColor((string)d[prefix + Names.ShadowColor, typeof(string)]);
                cai.ShadowOpacity = (double)d[prefix + Names.ShadowOpacityValue, typeof(double)];

                cai = ColorActionItem.Get(ColorActionGroup.IsBitonal);
                cai.IsEnabled = (bool)d[prefix + Names.IsBitonalEnabled, typeof(bool)];
                cai.DarkColor = ConvertStringToColor((string)d[prefix + Names.DarkColor, typeof(string)]);
                cai.LightColor = ConvertStringToColor((string)d[prefix + Names.LightColor, typeof(string)]);
                cai.BitonalThreshold = (double)d[prefix + Names.BitonalThresholdValue, typeof(double)];

            }
            catch (Exception ex)
            {
                Log.Error("", ex);
            }
        }

        /// <summary>
        /// Mirrors SetColorActionValues key for key. A key whose row is absent from the file is
        /// dropped silently by the indexer setter.
        /// </summary>
        private void SaveColorActionValues(FilterDocument d, ColorActionTarget item)
        {
            try
            {
                ColorActionItem.CurrentTarget = item;
                var prefix = string.Format(XAMLStudioControls.Config.Names.TargetPrefix, Enum.GetName(typeof(ColorActionTarget), item));
                var cai = ColorActionItem.Get(ColorActionGroup.IsColoring);
                d[prefix + Names.IsColoringEnabled] = cai.IsEnabled;
                d[prefix + Names.ColoringAction] = (int)cai.Action;
                // WPF Color.ToString gives the #AARRGGBB form, for example "#FFFF0000" for opaque
                // red, which ConvertStringToColor parses back.
                d[prefix + Names.ColoringColor] = cai.CustomColor.ToString();
                cai = ColorActionItem.Get(ColorActionGroup.IsColorChange);
                d[prefix + Names.IsColorChangeEnabled] = cai.IsEnabled;
                d[prefix + Names.ColorChangeAction] = (int)cai.Action;
                cai = ColorActionItem.Get(ColorActionGroup.IsColorShift);
                d[prefix + Names.IsColorShiftEnabled] = cai.IsEnabled;
                d[prefix + Names.ColorShiftRed] = cai.Red;
                d[prefix + Names.ColorShiftGreen] = cai.Green;
                d[prefix + Names.ColorShiftBlue] = cai.Blue;
                cai = ColorActionItem.Get(ColorActionGroup.IsColorOption);
                d[prefix + Names.IsColorOptionEnabled] = cai.IsEnabled;
                d[prefix + Names.ColorOptionAction] = (int)cai.Action;

                cai = ColorActionItem.Get(ColorActionGroup.IsContrastBrightness);
                d[prefix + Names.IsContrastBrightnessEnabled] = cai.IsEnabled;
                d[prefix + Names.IsContrast] = cai.IsContrast;
                d[prefix + Names.ContrastValue] = cai.Contrast;
                d[prefix + Names.IsBrightness] = cai.IsBrightness;
                d[prefix + Names.BrightnessValue] = cai.Brightness;

                cai = ColorActionItem.Get(ColorActionGroup.IsHSL);
                d[prefix + Names.IsHSLEnabled] = cai.IsEnabled;
                d[prefix + Names.HueValue] = cai.Hue;
                d[prefix + Names.SaturationValue] = cai.Saturation;
                d[prefix + Names.LuminanceValue] = cai.Luminance;

                cai = ColorActionItem.Get(ColorActionGroup.IsShadow);
                d[prefix + Names.IsShadowEnabled] = cai.IsEnabled;
                d[prefix + Names.ShadowDirectionValue] = cai.ShadowDirection;
                d[prefix + Names.ShadowColor] = cai.ShadowColor.ToString();
                d[prefix + Names.ShadowOpacityValue] = cai.ShadowOpacity;

                cai = ColorActionItem.Get(ColorActionGroup.IsBitonal);
                d[prefix + Names.IsBitonalEnabled] = cai.IsEnabled;
                d[prefix + Names.DarkColor] = cai.DarkColor.ToString();
                d[prefix + Names.LightColor] = cai.LightColor.ToString();
                d[prefix + Names.BitonalThresholdValue] = cai.BitonalThreshold;

            }
            catch (Exception ex)
            {
                Log.Error("", ex);
            }
        }

        /// <summary>
        /// Expects a boxed int from the indexer; a raw string from an unparsed row makes
        /// Enum.ToObject throw.
        /// </summary>
        private ColorAction ConvertColorAction(object value)
        {
            return (ColorAction)Enum.ToObject(typeof(ColorAction), value);
        }

        /// <summary>
        /// Null or empty input gives Transparent. A leading '#' is read as a hex ARGB integer:
        /// "#FFFF0000" becomes -65536, which is alpha 255, red 255, green 0, blue 0. A six-digit
        /// code such as "#FF0000" has alpha 0. Any other text is looked up as a color name.
        /// </summary>
        private Color ConvertStringToColor(string colorCode)
        {
            if (string.IsNullOrEmpty(colorCode))
            { return Colors.Transparent; }
            else
            {
                System.Drawing.Color cl;
                if (colorCode[0] == '#')
                {
                    cl = System.Drawing.Color.FromArgb(Convert.ToInt32(colorCode.Substring(1), 16));
                }
                else
                {
                    cl = System.Drawing.Color.FromName(colorCode);
                }
                return Color.FromArgb(cl.A, cl.R, cl.G, cl.B);
            }

        }

        /// <summary>
        /// Reads the file again on every call, so each Activate or Save works on the current disk
        /// contents.
        /// </summary>
        private FilterDocument GetDocument()
        {
            return new FilterDocument(FullName);
        }
        private class FilterDocument
        {
            private readonly XDocument document;
            private List<XElement> elements;
            public FilterDocument(string path)
            {
                // Throws if the file is missing or is not well-formed XML; callers such as Create
                // rely on that exception to reject a preset.
                document = XDocument.Load(path);
                var root = document.Root;
                if (root != null)
                {
                    // Collects Row elements at any depth, not only direct children of the root.
                    Elements = root.Descendants(XAMLStudioControls.Config.Names.Row).ToList();
                }
            }
            private List<XElement> Elements
            {
                get { return elements; }
                set { elements = value; }
            }
            /// <summary>
            /// Reads return null for a missing key, and return the raw string when the requested
            /// type is absent or the text does not parse. Numbers are read and written in the
            /// invariant culture. Writes to a missing key are silently ignored, so Save can only
            /// update rows that already exist in the file.
            /// </summary>
            public object this[string key, Type type = null]
            {
                get
                {
                    // Rows are matched on the value of their first attribute, whatever that
                    // attribute is called; when two rows share a key, the earliest in document
                    // order wins.
                    var element = Elements.FirstOrDefault(n => n.FirstAttribute.Value.Equals(key));
                    if (element == null)
                    {
                        return null;
                    }
                    bool b;
                    // bool.TryParse ignores case, so the "True" and "False" written by the setter
                    // read back correctly.
                    if (type == typeof(bool) && bool.TryParse(element.Value, out b))
                    {
                        return b;
                    }

                    if (type == typeof(int))
                    {
                        int r;
                        if (int.TryParse(element.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out r))
                        {
                            return r;
                        }
                    }
                    if (type == typeof(double))
                    {
                        double d;
                        if (double.TryParse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        {
                            return d;
                        }
                    }
                    // Reached for string requests and for values that failed to parse, so a typed
                    // caller receives a string here instead of the requested type.
                    return element.Value;
                }
                set
                {
                    // Uses the same first-attribute match as the getter, so reads and writes
                    // always touch the same row.
                    var element = Elements.FirstOrDefault(n => n.FirstAttribute.Value.Equals(key));
                    if (element == null)
                    {
                        return;
                    }
                    // Values are stored in the invariant culture, so a preset reads back the same
                    // on every machine.
                    element.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            public void Save(string path)
            {
                // Overwrites the target file with the whole document, including rows this class
                // never reads.
                document.Save(path);
            }
        }
        /// <summary>
        /// Builds the template path from the executable's folder and its module name with every
        /// extension removed. For example, "App.vshost.exe" becomes "App.vshost" and then "App",
        /// and that name fills the TemplateFileName format.
        /// </summary>
        private void Init()
        {
            try
            {
                var programDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                var mainModuleName = Process.GetCurrentProcess().MainModule.ModuleName;
                while (Path.HasExtension(mainModuleName))
                { mainModuleName = Path.GetFileNameWithoutExtension(mainModuleName); }
                var path = Path.Combine(programDir, string.Format(XAMLStudioControls.Config.Folders.TemplateFileName, mainModuleName));
                // An existing preset is never overwritten, so recreating a preset that already has
                // a file keeps its saved values.
                if (!File.Exists(FullName))
                {
                    System.IO.File.Copy(path, FullName);
                }
            }
            catch (Exception ex)
            {
                // Errors such as a missing template are only logged; the caller finds out when it
                // next tries to load the file.
                Log.Error("", ex);
            }
        }

        private bool HasFile
        {
            get { return File.Exists(FullName); }
        }
        string FullName
        {
            get
            {
                // Recomputed from Name on each access, so renaming an item changes which file
                // Activate, Save and Remove use.
                return Path.Combine(FilterDirectory, string.Format(XAMLStudioControls.Config.Folders.FilterFileName, Name));
            }
        }
        #endregion.: Private functions :.
    }
}
