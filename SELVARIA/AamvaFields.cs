/*
 * Gives the field keys as constants, so the code that writes a field and the code that reads it
 * share one spelling. A mistyped constant fails to compile, while a mistyped literal would only
 * leave its field unfound.
 */
namespace SELVARIA
{
    /// <summary>
    /// Field names the parsers write and IdentityCardPresenter reads; each value equals its name.
    /// </summary>
    internal static class AamvaFields
    {
        /// <summary>
        /// The constants are kept in alphabetical order of their names.
        /// </summary>
        public const string Birthdate = "Birthdate";
        public const string ClassificationCode = "ClassificationCode";
        public const string Country = "Country";
        public const string CountryCode = "CountryCode";
        public const string EndorsementsCode = "EndorsementsCode";
        public const string ExpirationDate = "ExpirationDate";
        public const string EyeColor = "EyeColor";
        public const string FirstName = "FirstName";
        public const string Gender = "Gender";
        public const string HairColor = "HairColor";
        /// <summary>
        /// Height has one key per unit, centimetres and feet.
        /// </summary>
        public const string HeightCM = "HeightCM";
        public const string HeightFT = "HeightFT";
        public const string IIN = "IIN";
        public const string IssueDate = "IssueDate";
        public const string LastName = "LastName";
        public const string LicenseNumber = "LicenseNumber";
        /// <summary>
        /// The Mailing keys split the address into street, city, jurisdiction and postal code.
        /// </summary>
        public const string MailingAddress = "MailingAddress";
        public const string MailingCity = "MailingCity";
        public const string MailingJurisdictionCode = "MailingJurisdictionCode";
        public const string MailingPostalCode = "MailingPostalCode";
        public const string MiddleName = "MiddleName";
        public const string Name = "Name";
        public const string RestrictionCode = "RestrictionCode";
        /// <summary>
        /// Weight likewise has a kilogram key and a pound key.
        /// </summary>
        public const string WeightKG = "WeightKG";
        public const string WeightLBS = "WeightLBS";
    }
}
