/*
 * Holds one parser's output: the filled card presenter, the names of the parsed and failed fields,
 * and the chosen parser's specification, id and validation outcome.
 */
using System;


namespace SELVARIA
{
    public class ParserResult
    {
	    /// <summary>
	    /// At least one parsed field is required, so a null or empty parsed array throws. The
	    /// failed array may be null.
	    /// </summary>
	    public ParserResult(IdentityCardPresenter card, string[] parsed, string[] failed)
	    {
		    if (parsed == null || parsed.Length == 0)
			    throw new ArgumentNullException("parsed");

		    if (card == null)
			    throw new ArgumentNullException("card");

		    this.IdentityCardPresenter = card;
		    this.ParcedFields = parsed;
		    this.FailedFields = failed;
	    }

	    /// <summary>
	    /// A null result throws here when it is converted to a presenter.
	    /// </summary>
	    public static implicit operator IdentityCardPresenter(ParserResult result)
	    {
			return result.IdentityCardPresenter;
	    }

	    public IdentityCardPresenter IdentityCardPresenter { get; private set; }

        public string[] ParcedFields { get; private set; }

        public string[] FailedFields { get; private set; }

        public string Specification { get; set; }

		/// <summary>
		/// Specification of the parer used for parsing the data.
		/// </summary>
	    public Guid ParserId { get; set; }

        /// <summary>
        /// Validation code result.
        /// </summary>
        public ValidationCode ValidationCode { get; set; }
    }
}
