using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

namespace SELVARIA
{
    /// <summary>
    /// Driver License info, nullable to be able to represent an missing field due to parsing encoded data
    /// </summary>
    public class IDCard : ISupportedFields, IAamvaDriverLicense
    {
        /// <summary>
        /// The three character alphabetic country code
        /// </summary>
        public IDCardField<string> CountryCode { get; set; }
        /// <summary>
        /// Every property here is an IDCardField and may itself be null until a parser assigns it;
        /// after assignment, absence is shown by the Nothing trait rather than a null property.
        /// </summary>
        public IDCardField<string> DocumentType { get; set; }
        public IDCardField<string> ParserId { get; set; }
        public IDCardField<string> Specification { get; set; }
        public IDCardField<string> Address1 { get; set; }
        public IDCardField<string> Address2 { get; set; }
        /// <summary>
        /// Dates are nullable inside the field so a present but unreadable date can be kept apart
        /// from a missing one by the trait.
        /// </summary>
        public IDCardField<DateTime?> Birthdate { get; set; }
        public IDCardField<DateTime?> CardRevisionDate { get; set; }
        /// <summary>
        /// The City name of the location where the driver resides. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> City { get; set; }
        /// <summary>
        /// Code indicating commercial driver classification. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> ClassificationCode { get; set; }
        /// <summary>
        /// Indicates Complaint and Restricted types of IDCards. Nothing if not included in the encoded data.
        /// </summary>
        public IDCardField<char?> ComplianceType { get; set; }
        /// <summary>
        /// The country designation associated with the address. Must be Nothing if unknown
        /// </summary>
        public IDCardField<string> Country { get; set; }
        /// <summary>
        /// The description associated with the EndorsementsCode
        /// </summary>
        public IDCardField<string> EndorsementCodeDescription { get; set; }
        /// <summary>
        /// Code for special qualifications held by driver. Mainly a commercial license based value. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> EndorsementsCode { get; set; }
        /// <summary>
        /// Ethnic origin of driver. Encoding specific syntax. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> EthnicityCode { get; set; }
        /// <summary>
        /// The date the license or ID Card is valid to
        /// </summary>
        public IDCardField<DateTime?> ExpirationDate { get; set; }
        /// <summary>
        /// The color of the driver's eyes. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> EyeColor { get; set; }
        /// <summary>
        /// First, middle and last names are stored apart from FullName, and the class keeps no rule
        /// tying them together.
        /// </summary>
        public IDCardField<string> FirstName { get; set; }
        /// <summary>
        /// The full name of the driver. Should match the bearers printed ID
        /// </summary>
        public IDCardField<string> FullName { get; set; }
        /// <summary>
        /// Driver's gender. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> Gender { get; set; }
        /// <summary>
        /// The color of the driver's hair. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> HairColor { get; set; }
        /// <summary>
        /// Expiration date for hazardous material transportation endorsement, format CCYYMMDD. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<DateTime?> HAZMATExpDate { get; set; }
        /// <summary>
        /// Height of driver (with units) eg "5'9"" or "69 IN". Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> Height { get; set; }
        /// <summary>
        /// Issuer Identification Number, a ANSI unique 6 character code which identifies the issuer of this code
        /// </summary>
        public IDCardField<string> IIN { get; set; }
        /// <summary>
        /// The date the currently represented License or IDCard was issued. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<DateTime?> IssueDate { get; set; }
        /// <summary>
        /// State/jurisdiction that issued the DL/ID document. See DriverLicenseJurisdictionCode.
        /// </summary>
        public IDCardField<string> IssuedBy { get; set; }
        /// <summary>
        /// Kept apart from IssuedBy; both may be set, and nothing here forces them to agree.
        /// </summary>
        public IDCardField<string> JurisdictionCode { get; set; }
        /// <summary>
        /// The last name of the driver
        /// </summary>
        public IDCardField<string> LastName { get; set; }
        /// <summary>
        /// The unique alphanumeric identifier associated with the license. Format varies by jurisdiction.
        /// </summary>
        public IDCardField<string> LicenseNumber { get; set; }
        /// <summary>
        /// Nullable bool, so Nothing or a null value means unknown rather than false, just as with
        /// OrganDonor and Veteran.
        /// </summary>
        public IDCardField<bool?> LimitedDurationDocument { get; set; }
        /// <summary>
        /// The middle name of the driver. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> MiddleName { get; set; }
        /// <summary>
        /// A name or title associated with the name of the driver such as Dr, Jr, Mr, Miss, Sr, or Mrs. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> NamePrefix { get; set; }
        /// <summary>
        /// Designation such as "Jr" or "Sr" Attached to the name of the driver. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> NameSuffix { get; set; }
        /// <summary>
        /// Flag for indicating whether the driver wishes to be an organ donor. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<bool?> OrganDonor { get; set; }
        /// <summary>
        /// ZIP Code/Postal code associated with the address. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> PostalCode { get; set; }
        /// <summary>
        /// Race information...Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> Race { get; set; }
        /// <summary>
        /// Treated as an alphanumeric value for accommodating leading zeros in any future code set expansion..Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> RestrictionCode { get; set; }
        /// <summary>
        /// The restriction description associated with the restriction code. 
        /// </summary>
        public IDCardField<string> RestrictionCodeDescription { get; set; }
        /// <summary>
        /// Commercial driver class of driver. Nothing if not present.
        /// </summary>
        public IDCardField<string> VehicleClassCode { get; set; }
        /// <summary>
        /// The description associated with the VehicleClassCode
        /// </summary>
        public IDCardField<string> VehicleClassCodeDescription { get; set; }
        /// <summary>
        /// Flag for Veteran status, new to 2008 standard. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<bool?> Veteran { get; set; }
        /// <summary>
        /// Weight in kilograms. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> WeightKG { get; set; }
        /// <summary>
        /// Weight of driver in pounds. Must be Nothing if unknown.
        /// </summary>
        public IDCardField<string> WeightLBS { get; set; }
    }

    /// <summary>
    /// Marked with error set to true, so any code that still names AamvaProxy fails to compile; the
    /// type stays only so the error message sends callers to IdentityCardPresenter.
    /// </summary>
    [Obsolete("Use IdentityCardPresenter", error: true)]
    public class AamvaProxy : IdentityCardPresenter
    {
        /// <summary>
        /// Passes the field map straight to the base constructor and adds no behaviour of its own.
        /// </summary>
        public AamvaProxy(Dictionary<string, string> fields)
            : base(fields)
        {
        }
    }
}
