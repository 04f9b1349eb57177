/*
 * Carries an SDK codeline record plus a personal number the record does not hold, so the result
 * classes and MrzValidation can read both from one value.
 */
namespace MMM.Readers
{
    /// <summary>
    /// As a struct, it is copied field by field whenever it is assigned or passed, although the
    /// check digit array stays shared.
    /// </summary>
    public struct CodelineDataExtension
    {
        public CodelineCheckDigitData[] CheckDigitDataList;
        public int CheckDigitDataListCount;
        public CheckDigitResult CodelineValidationResult;
        public string Data;
        public Date DateOfBirth;
        public string DocId;
        public string DocNumber;
        public string DocType;
        public Date ExpiryDate;
        public string Forename;
        public string Forenames;
        public string IssuingState;
        public string Line1;
        public string Line2;
        public string Line3;
        public int LineCount;
        public bool MrzOnRearSide;
        public string Nationality;
        public string OptionalData1;
        public string OptionalData2;
        public string SecondName;
        public string Sex;
        public byte ShortSex;
        public string Surname;

        /// <summary>
        /// Set from the constructor's second argument; both readers pass the value from
        /// AdditionalMmm.getPersonalNumber, which may be empty.
        /// </summary>
        public string PersonNumber;

        public CodelineDataExtension(CodelineData data, string _PersonalNumber)
        {
            // Copies each field of CodelineData one to one; any field not listed here is not
            // carried over.
            this.CheckDigitDataList = data.CheckDigitDataList;
            this.CheckDigitDataListCount = data.CheckDigitDataListCount;
            this.CodelineValidationResult = data.CodelineValidationResult;
            this.Data = data.Data;
            this.DateOfBirth = data.DateOfBirth;
            this.DocId = data.DocId;
            this.DocNumber = data.DocNumber;
            this.DocType = data.DocType;
            this.ExpiryDate = data.ExpiryDate;
            this.Forename = data.Forename;
            this.Forenames = data.Forenames;
            this.IssuingState = data.IssuingState;
            this.Line1 = data.Line1;
            this.Line2 = data.Line2;
            this.Line3 = data.Line3;
            this.LineCount = data.LineCount;
            this.MrzOnRearSide = data.MrzOnRearSide;
            this.Nationality = data.Nationality;
            this.OptionalData1 = data.OptionalData1;
            this.OptionalData2 = data.OptionalData2;
            this.SecondName = data.SecondName;
            this.Sex = data.Sex;
            this.ShortSex = data.ShortSex;
            this.Surname = data.Surname;
            this.PersonNumber = _PersonalNumber;
        }
    }
}
