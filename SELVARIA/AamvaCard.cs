using System;
using System.Runtime.Serialization;


namespace SELVARIA
{
    /// <summary>
    /// Describes the AAMVA PDF417 card.
    /// </summary>
    [DataContract]
    public class AamvaCard
    {
        /// <summary>
        /// Gets or sets the address1.
        /// </summary>
        /// <value>The address1.</value>
        [DataMember]
        public string Address1 { get; set; }

        /// <summary>
        /// Gets or sets the address2.
        /// </summary>
        /// <value>The address2.</value>
        [DataMember]
        public string Address2 { get; set; }

        /// <summary>
        /// Gets or sets the birthdate.
        /// </summary>
        /// <value>The birthdate.</value>
        [DataMember]
        public DateTime? Birthdate { get; set; }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>The city.</value>
        [DataMember]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the classification code.
        /// </summary>
        /// <value>The classification code.</value>
        [DataMember]
        public string ClassificationCode { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>The country.</value>
        [DataMember]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the endorsements code.
        /// </summary>
        /// <value>The endorsements code.</value>
        [DataMember]
        public string EndorsementsCode { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        /// <value>The expiration date.</value>
        [DataMember]
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the color of the eye.
        /// </summary>
        /// <value>The color of the eye.</value>
        [DataMember]
        public string EyeColor { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        [DataMember]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>The full name.</value>
        [DataMember]
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>The gender.</value>
        [DataMember]
        public string Gender { get; set; }

        /// <summary>
        /// Gets or sets the color of the hair.
        /// </summary>
        /// <value>The color of the hair.</value>
        [DataMember]
        public string HairColor { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        [DataMember]
        public string Height { get; set; }

        /// <summary>
        /// Gets or sets the IIN.
        /// </summary>
        /// <value>The IIN.</value>
        [DataMember]
        public string IIN { get; set; }

        /// <summary>
        /// Gets or sets the issue date.
        /// </summary>
        /// <value>The issue date.</value>
        [DataMember]
        public DateTime? IssueDate { get; set; }

        /// <summary>
        /// Gets or sets the issued by.
        /// </summary>
        /// <value>The issued by.</value>
        [DataMember]
        public string IssuedBy { get; set; }

        /// <summary>
        /// Gets or sets the jurisdiction code.
        /// </summary>
        /// <value>The jurisdiction code.</value>
        [DataMember]
        public string JurisdictionCode { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        [DataMember]
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the license number.
        /// </summary>
        /// <value>The license number.</value>
        [DataMember]
        public string LicenseNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the middle.
        /// </summary>
        /// <value>The name of the middle.</value>
        [DataMember]
        public string MiddleName { get; set; }

        /// <summary>
        /// Gets or sets the name prefix.
        /// </summary>
        /// <value>The name prefix.</value>
        [DataMember]
        public string NamePrefix { get; set; }

        /// <summary>
        /// Gets or sets the name suffix.
        /// </summary>
        /// <value>The name suffix.</value>
        [DataMember]
        public string NameSuffix { get; set; }

        /// <summary>
        /// Gets or sets the postal code.
        /// </summary>
        /// <value>The postal code.</value>
        [DataMember]
        public string PostalCode { get; set; }

        /// <summary>
        /// Gets or sets the race.
        /// </summary>
        /// <value>The race.</value>
        [DataMember]
        public string Race { get; set; }

        /// <summary>
        /// Gets or sets the restriction code.
        /// </summary>
        /// <value>The restriction code.</value>
        [DataMember]
        public string RestrictionCode { get; set; }

        /// <summary>
        /// Gets or sets the specification.
        /// </summary>
        /// <value>The specification.</value>
        [DataMember]
        public string Specification { get; set; }

        /// <summary>
        /// Gets or sets the weight KG.
        /// </summary>
        /// <value>The weight KG.</value>
        [DataMember]
        public string WeightKG { get; set; }

        /// <summary>
        /// Gets or sets the weight LBS.
        /// </summary>
        /// <value>The weight LBS.</value>
        [DataMember]
        public string WeightLBS { get; set; }

        /// <summary>
        /// Specification of the parer used for parsing the data.
        /// </summary>
        [DataMember]
        public string ParserId { get; set; }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>The country code.</value>
        [DataMember]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the type of the document.
        /// </summary>
        /// <value>The type of the document.</value>
        [DataMember]
        public string DocumentType { get; set; }
    }
}
