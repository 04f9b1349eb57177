// Stand-in for the shared types of the 3M reader SDK (MMM.Readers): error codes, dates and the
// codeline (MRZ) record, with only the members that the project's readers use.
using System;

namespace MMM.Readers
{
    public enum ErrorCode
    {
        Ok,
        Comport,
        UnableToLoadCameraUserSettings,
        ScannerNotFound
    }

    public enum CheckDigitResult
    {
        Correct,
        Incorrect
    }

    /// <summary>A date as the codeline holds it: the year has two digits.</summary>
    public struct Date
    {
        public int Year;
        public int Month;
        public int Day;
    }

    /// <summary>One check digit of the codeline and whether it matched.</summary>
    public struct CodelineCheckDigitData
    {
        public CheckDigitResult Result;
    }

    public struct CodelineData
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
    }

    public delegate void ErrorDelegate(ErrorCode code, string message);
}
