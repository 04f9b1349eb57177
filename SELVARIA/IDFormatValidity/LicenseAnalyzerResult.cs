/*
 * Outcome of an analyzer run: whether it judged the card, its verdict and any issue codes.
 */
namespace SELVARIA.IDFormatValidity
{
    public struct LicenseAnalyzerResult
    {
        public bool Validated { get; set; }

        public bool? IsValid { get; set; }

        public string[] Issues { get; set; }
    }
}
