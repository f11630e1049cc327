namespace XAMLIconStudio.ViewModel.Enums
{
    public enum ColorModelItem
    {
        RGB,
        Grayscale
    }

    public enum ColorPixelItem
    {
        Default,
        Bits8,
        Bits4,
        Bits1
    }

    public enum ColorPaletteItem
    {
        Default,
        WebSafe,
        Grayscale
    }

    public enum OS
    {
        Windows,
        MacOS,
        Linux
    }

    public enum IconCategory
    {
        Application,
        Toolbar,
        Menu
    }

    public enum XamlExportTarget
    {
        WPF,
        Silverlight
    }
}
