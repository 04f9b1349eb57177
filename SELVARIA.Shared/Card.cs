using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace SELVARIA.Shared
{
	/// <summary>
	/// The holder and document data of one scan, as the parsers and page readers fill it.
	/// </summary>
	[DataContract]
	public class Card
	{
		[DataMember]
		public string Number { get; set; }

		[DataMember]
		public string IssuedBy { get; set; }

		[DataMember]
		public string IssuedByCountryName { get; set; }

		[DataMember]
		public string IIN { get; set; }

		[DataMember]
		public string JurisdictionCodeAbbr { get; set; }

		[DataMember]
		public string PostalCode { get; set; }

		[DataMember]
		public string Country { get; set; }

		[DataMember]
		public string City { get; set; }

		[DataMember]
		public string Address { get; set; }

		[DataMember]
		public string FirstName { get; set; }

		[DataMember]
		public string MiddleName { get; set; }

		[DataMember]
		public string LastName { get; set; }

		[DataMember]
		public string FullName { get; set; }

		[DataMember]
		public string Gender { get; set; }

		[DataMember]
		public string mrzNationality { get; set; }

		[DataMember]
		public string mrzNationalityCountry { get; set; }

		[DataMember]
		public string mrzDocType { get; set; }

		[DataMember]
		public string mrzPersonalNumber { get; set; }

		[DataMember]
		public string RaceEthnicity { get; set; }

		[DataMember]
		public string Height { get; set; }

		[DataMember]
		public string Weight { get; set; }

		[DataMember]
		public string EyesColor { get; set; }

		[DataMember]
		public string HairColor { get; set; }

		[DataMember]
		public string Endorsements { get; set; }

		[DataMember]
		public string Restrictions { get; set; }

		[DataMember]
		public string ClassOfDriversLicense { get; set; }

		[DataMember]
		public DateTime? IssueDate { get; set; }

		[DataMember]
		public DateTime? Birthdate { get; set; }

		[DataMember]
		public DateTime? ExpirationDate { get; set; }

		[DataMember]
		public TypeScan DataType { get; set; }

		/// <summary>
		/// Whole years from Birthdate to today; null without a birth date.
		/// </summary>
		public int? Age
		{
			get { return Birthdate.CalculateAge(); }
		}

		public string MiddleInitial
		{
			get { return string.IsNullOrEmpty(MiddleName) ? string.Empty : MiddleName.Substring(0, 1); }
		}

		/// <summary>
		/// The jurisdiction code read from the document, else its issuer.
		/// </summary>
		public string JurisdictionCodeFull
		{
			get { return string.IsNullOrEmpty(JurisdictionCodeAbbr) ? IssuedBy : JurisdictionCodeAbbr; }
		}

		/// <summary>
		/// The card of a parser result, as the program's issuing service and the image readers publish it.
		/// </summary>
		public static Card FromAamva(AamvaCard aamva)
		{
			// A comma joins the two address lines only when the second one is present,
			// giving for example "1 Main St, Apt 2".
			string address = string.IsNullOrEmpty(aamva.Address2) ? aamva.Address1 : String.Format("{0}, {1}", aamva.Address1, aamva.Address2);
			var card = new Card
			{
				Number = aamva.LicenseNumber,
				IssuedBy = aamva.IssuedBy,
				IssuedByCountryName = aamva.CountryCode,
				IssueDate = aamva.IssueDate,
				IIN = aamva.IIN ?? string.Empty,
				JurisdictionCodeAbbr = aamva.JurisdictionCode,
				PostalCode = aamva.PostalCode,
				Country = aamva.Country,
				City = aamva.City,
				Address = address,
				FirstName = aamva.FirstName,
				MiddleName = aamva.MiddleName,
				LastName = aamva.LastName,
				FullName = aamva.FullName,
				Gender = aamva.Gender,
				Birthdate = aamva.Birthdate,
				ExpirationDate = aamva.ExpirationDate,
				mrzNationality = string.Empty,
				mrzNationalityCountry = string.Empty,
				mrzDocType = string.Empty,
				mrzPersonalNumber = string.Empty,
				RaceEthnicity = string.Empty,
				Height = aamva.Height,
				Weight = aamva.WeightLBS,
				EyesColor = aamva.EyeColor,
				HairColor = aamva.HairColor,
				Endorsements = aamva.EndorsementsCode,
				Restrictions = aamva.RestrictionCode,
				ClassOfDriversLicense = aamva.ClassificationCode,
			};

			// Any document type other than "CC" is treated as a driver licence.
			card.DataType = aamva.DocumentType == "CC" ? TypeScan.creditCard : TypeScan.pdf417;
			return card;
		}

		/// <summary>
		/// A card whose text fields are all empty strings rather than null.
		/// </summary>
		public static Card NewNullSafeCard()
		{
			var card = new Card();
			foreach (PropertyInfo property in typeof(Card).GetProperties())
				if (property.PropertyType == typeof(string) && property.CanWrite)
					property.SetValue(card, string.Empty, null);
			return card;
		}

		/// <summary>
		/// True when both cards hold the same data; a null and an empty text count as equal.
		/// </summary>
		public static bool IsEqual(Card first, Card second)
		{
			if (first == null || second == null)
				return first == second;
			foreach (PropertyInfo property in typeof(Card).GetProperties())
			{
				if (!property.CanWrite)
					continue;
				object a = property.GetValue(first, null);
				object b = property.GetValue(second, null);
				if (property.PropertyType == typeof(string))
				{
					a = a ?? string.Empty;
					b = b ?? string.Empty;
				}
				if (!Equals(a, b))
					return false;
			}
			return true;
		}
	}
}
