/*
 * Declares the contracts shared by the parsers. The card interface exposes each field as a
 * read-only IDCardField; its members are marked for data-contract serialization and some are
 * grouped with Address, Name or Document attributes. A Common Access Card interface tags each
 * property with CAC number lists. IParser and ILicenseAnalyzer are the parser and analyzer
 * contracts. Alongside them sit a parser metadata interface and the ParserType bit flags. The
 * PDF417 parsers implement IParser and return null on failure.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SELVARIA
{
    #region IDCard Interface
    /// <summary>
    /// IAamvaDriverLicense
    /// </summary>
    public interface IAamvaDriverLicense
    {
        /// <summary>
        /// Every member is getter-only and wrapped in IDCardField&lt;T&gt;; DataMember includes it
        /// in data-contract serialization, and the extra attribute groups it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> Address1 { get; }
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> Address2 { get; }
        /// <summary>
        /// Dates use DateTime?, so a date that is absent or unparsed can be null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        IDCardField<DateTime?> Birthdate { get; }
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> City { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> ClassificationCode { get; }
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> Country { get; }
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> CountryCode { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> EndorsementsCode { get; }
        [System.Runtime.Serialization.DataMember]
        [Document]
        IDCardField<DateTime?> ExpirationDate { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> EyeColor { get; }
        [System.Runtime.Serialization.DataMember]
        [Name]
        IDCardField<string> FirstName { get; }
        [System.Runtime.Serialization.DataMember]
        [Name]
        IDCardField<string> FullName { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> Gender { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> HairColor { get; }
        /// <summary>
        /// Height is kept as text rather than converted to a number.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> Height { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> IIN { get; }
        [System.Runtime.Serialization.DataMember]
        [Document]
        IDCardField<DateTime?> IssueDate { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> IssuedBy { get; }
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> JurisdictionCode { get; }
        [System.Runtime.Serialization.DataMember]
        [Name]
        IDCardField<string> LastName { get; }
        [System.Runtime.Serialization.DataMember]
        [Document]
        IDCardField<string> LicenseNumber { get; }
        [System.Runtime.Serialization.DataMember]
        [Name]
        IDCardField<string> MiddleName { get; }
        [System.Runtime.Serialization.DataMember]
        [Name]
        IDCardField<string> NamePrefix { get; }
        [System.Runtime.Serialization.DataMember]
        [Name]
        IDCardField<string> NameSuffix { get; }
        [System.Runtime.Serialization.DataMember]
        [Address]
        IDCardField<string> PostalCode { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> Race { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> RestrictionCode { get; }
        /// <summary>
        /// Weight has two text fields, one for kilograms and one for pounds.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> WeightKG { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> WeightLBS { get; }
        /// <summary>
        /// The three flags use bool?, so true, false and not-present are distinct.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        IDCardField<bool?> Veteran { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<bool?> OrganDonor { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<bool?> LimitedDurationDocument { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<DateTime?> HAZMATExpDate { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<DateTime?> CardRevisionDate { get; }
        /// <summary>
        /// A single character, or null when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        IDCardField<char?> ComplianceType { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> RestrictionCodeDescription { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> EndorsementCodeDescription { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> VehicleClassCodeDescription { get; }
        [System.Runtime.Serialization.DataMember]
        IDCardField<string> VehicleClassCode { get; }

    }


    #endregion


    #region Common Access Card

    /// <summary>
    /// Each property carries a CAC attribute with a list of numbers; every property lists 1, 2 and
    /// 3 except PayGrade.
    /// </summary>
    interface ICommonAccessCard
    {
        #region information on front
        [CAC(1, 2, 3)]
        bool IsSponsor { get; }

        [CAC(1, 2, 3)]
        string Name { get; }

        [CAC(1, 2, 3)]
        string Cardholder { get; }

        [CAC(1, 2, 3)]
        string FamilySequenceNumber { get; }

        [CAC(1, 2, 3)]
        string Height { get; }

        [CAC(1, 2, 3)]
        string Weight { get; }

        [CAC(1, 2, 3)]
        string HairColor { get; }

        [CAC(1, 2, 3)]
        string EyeColor { get; }

        [CAC(1, 2, 3)]
        string DateOfBirth { get; }

        [CAC(1, 2, 3)]
        string DirectCareFlag { get; }

        [CAC(1, 2, 3)]
        string CHAMPUSFlag { get; }

        [CAC(1, 2, 3)]
        string CommissaryFlag { get; }

        [CAC(1, 2, 3)]
        string MWRFlag { get; }

        [CAC(1, 2, 3)]
        string ExchangeFlag { get; }

        [CAC(1, 2, 3)]
        string CHAMPUSEffectiveDate { get; }

        [CAC(1, 2, 3)]
        string CHAMPUSExpiration { get; }

        [CAC(1, 2, 3)]
        string FormNumber { get; }

        [CAC(1, 2, 3)]
        string CardIssueDate { get; }

        [CAC(1, 2, 3)]
        string CardExpirationDate { get; }

        [CAC(1, 2, 3)]
        string SecurityCode { get; }

        [CAC(1, 2, 3)]
        string ServiceCode { get; }

        [CAC(1, 2, 3)]
        string Status { get; }

        [CAC(1, 2, 3)]
        string BranchofService { get; }

        [CAC(1, 2, 3)]
        string Rank { get; }

        /// <summary>
        /// The only member whose list leaves out 1.
        /// </summary>
        [CAC(2, 3)]
        string PayGrade { get; }

        [CAC(1, 2, 3)]
        string GenevaConventionsCode { get; }

        [CAC(1, 2, 3)]
        string BloodType { get; }
        #endregion
    }

    #endregion


    #region IParser Interface
    /// <summary>
    /// The V03 implementations read only normalizedText and return null when parsing fails.
    /// </summary>
    interface IParser
    {
        ParserResult Parse(string normalizedText, string scannedText);
    }

    interface ILicenseAnalyzer
    {
        IDFormatValidity.LicenseAnalyzerResult Run(IAamvaDriverLicense idCard, string countryCode);
    }


    /// <summary>
    /// Metadata read from parser attributes; both PDF417 parsers declare the same version text and
    /// priority 1 and differ only in Guid.
    /// </summary>
    public interface IParserAttribute
    {
        int Priority { get; }
        string Version { get; }
        string Guid { get; }
        ParserType ParserType { get; }
        string CountryCode { get; }
        string JC { get; }
    }

    /// <summary>
    /// Type of barcode formats
    /// </summary>
    [Flags]
    public enum ParserType
    {
        /// <summary>
        /// Zero is no bit at all, so a test for Unknown with HasFlag is always true, and including
        /// it in All adds nothing.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Each card type has its own bit, so types can be combined and tested separately.
        /// </summary>
        AamvaMagneticStripe = 1 << 0,
        AamvaPdf417 = 1 << 1,
        HealthCard = 1 << 2,
        CommonAccessCard = 1 << 3,
        Mrz = 1 << 4,
        CountrySpecial = 1 << 5,
        BankCard = 1 << 6,

        /// <summary>
        /// AamvaMagneticStripe | AamvaPdf417 = 1 | 2 = 3.
        /// </summary>
        Aamva = AamvaMagneticStripe | AamvaPdf417,

        /// <summary>
        /// The bits 1+2+4+8+16+32+64 add up to 127.
        /// </summary>
        All = Unknown | AamvaMagneticStripe | AamvaPdf417 | HealthCard | CommonAccessCard | Mrz | CountrySpecial | BankCard
    }
    #endregion
}
