namespace ImageProcessing
{
    /// <summary>
    /// The kind of reader a ScanProcessor serves.
    /// </summary>
    public enum Readers
    {
        CardReader,
        Scanner,
        SDK,
        MMM
    }
}
