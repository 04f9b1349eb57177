namespace ImageProcessing
{
    /// <summary>
    /// The slots of a file-name template, in the order they are joined.
    /// </summary>
    public enum TypeField
    {
        Text1,
        Separator1,
        Text2,
        Separator2,
        Text3,
        Format
    }
}
