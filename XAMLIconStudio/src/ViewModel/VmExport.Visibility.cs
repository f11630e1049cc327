namespace XAMLIconStudio.ViewModel
{
    public partial class VmExport
    {
        public const string IsExportSizeSettingVisiblePropertyName = "IsExportSizeSettingVisible";
        public const string IsxNameVisibilityPropertyName = "IsxNameVisibility";
    }
}
