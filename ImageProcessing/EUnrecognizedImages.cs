namespace ImageProcessing
{
    /// <summary>
    /// Why images are saved apart from recognised scans; the name is the subfolder they go to.
    /// </summary>
    public enum EUnrecognizedImages
    {
        Unrecognized,
        Unprocessed
    }
}
