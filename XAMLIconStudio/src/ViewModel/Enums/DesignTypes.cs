namespace XAMLIconStudio.ViewModel.Enums
{
    /// <summary>
    /// The overlay of an icon; the order follows VmDesign.OverlayTypes.
    /// </summary>
    public enum OverlayType
    {
        Without,
        Symbol,
        Text
    }

    /// <summary>
    /// The background of an icon; the order follows VmDesign.BackgroundTypes.
    /// </summary>
    public enum BackgroundType
    {
        Without,
        Button,
        Form
    }

    /// <summary>
    /// The layer being designed.
    /// </summary>
    public enum PresenterType
    {
        None,
        Symbol,
        Overlay,
        Background
    }

    public enum ExportFormat
    {
        PNG,
        BMP,
        JPG,
        GIF,
        ICO,
        XAML
    }
}
