namespace DalviVia.PageReader
{
    /// <summary>
    /// How the prompt for an extra image scan appears after a scan; the setting ImageDialogType stores
    /// the number (0, the default, shows no prompt).
    /// </summary>
    public enum ScanImageDialogType
    {
        Disabled = 0,
        Auto = 1,
        Manual = 2,
        Add = 3
    }
}
