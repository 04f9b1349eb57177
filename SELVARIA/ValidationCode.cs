/*
 * Validation outcome: a verdict that can be null and a list of error messages.
 */
namespace SELVARIA
{
    public class ValidationCode
    {
        public bool? IsValid { get; set; }

        public string[] Errors { get; set; }
    }
}
