namespace SELVARIA.Shared
{
    /// <summary>
    /// Each value is numbered explicitly, so its integer stays fixed if members are reordered; give
    /// new kinds unused numbers rather than reusing one.
    /// </summary>
    public enum TypeScan
    {
        pdf417 = 0,
        mrz = 1,
        creditCard = 2,
        image = 3,
        empty = 4,
        unrecognized = 5
    }

    /// <summary>
    /// Specifies the currently selected scanner.
    /// </summary>
    public enum eReader
    {
        /// <summary>
        /// MMM CR100
        /// </summary>
        MmmCR100 = 0,

        /// <summary>
        /// Regula Reader
        /// </summary>
        RegulaReader = 1,

        /// <summary>
        /// MMM Page Reader
        /// </summary>
        MmmPageReader = 2,

        /// <summary>
        /// eSeek M280
        /// </summary>
        EseekM280 = 3,
    }
}
