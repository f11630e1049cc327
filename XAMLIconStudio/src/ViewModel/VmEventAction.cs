namespace XAMLIconStudio.ViewModel
{
    /// <summary>
    /// What a view model asks of its view through VmEvent.
    /// </summary>
    public enum VmEventAction
    {
        BrowseFolder,
        InitialLoading,
        SelectStyle,
        SetFocusToTextBox,
        GetTextFromTextBox,
        BrowseOverlaySymbol,
        BrowseBackgroundButton
    }
}
