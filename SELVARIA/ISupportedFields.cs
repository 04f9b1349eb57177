namespace SELVARIA
{
    /// <summary>
    /// Marks a card model that exposes the supported card fields.
    /// </summary>
    public interface ISupportedFields
    {
    }
}
