/*
 * Runs the ID-format check on a card and wraps its verdict and issues in a ValidationCode. Returns
 * null when the check did not validate.
 */
using SELVARIA.Functional;
using SELVARIA.IDFormatValidity;


namespace SELVARIA
{
	public static class LicenseAnalyzer
	{
		public static ValidationCode Analyze (IdentityCardPresenter idCard, string countryCode)
		{
			LicenseAnalyzerResult result = new CheckIDFormat().Run(idCard, countryCode);

			if (result.Validated) {
				return new ValidationCode() {
					IsValid = result.IsValid,
					Errors = result.Issues
				};
			}
			return null;
		}
	}
}
