using System.Runtime.InteropServices;

namespace READERDEMO
{
    /// <summary>
    /// The reader server's object (coclass RegulaReader of the READERDEMO server): the reader calls
    /// and its processing events. RegulaCardReader creates it through ServerTypeName.
    /// </summary>
    public interface RegulaReader : IRegulaReader, IRegulaReaderEvents_Event
    {
    }

    /// <summary>
    /// Events the reader server raises while it processes a document.
    /// </summary>
    [ComVisible(false)]
    public interface IRegulaReaderEvents_Event
    {
        event IRegulaReaderEvents_OnProcessingStartedEventHandler OnProcessingStarted;
        event IRegulaReaderEvents_OnProcessingFinishedEventHandler OnProcessingFinished;
        event IRegulaReaderEvents_OnNotificationOpticalEventHandler OnNotificationOptical;
    }

    /// <summary>
    /// AOutput tags of CheckReaderResultXML; NoTag asks for the whole result.
    /// </summary>
    public enum eRPRM_Tags
    {
        RPRM_Tag_NoTag = 0
    }

    /// <summary>
    /// Field kinds carried in the Type element of a Document_Field_Analysis_Info entry of the
    /// lexical-analysis result XML, numbered in the order the card fields are read.
    /// </summary>
    public enum eVisualFieldType
    {
        ft_Surname = 0,
        ft_Surname_And_Given_Names = 1,
        ft_Given_Names = 2,
        ft_Middle_Name = 3,
        ft_Fathers_Name = 4,
        ft_Mothers_Name = 5,
        ft_Sex = 6,
        ft_Date_of_Birth = 7,
        ft_Place_of_Birth = 8,
        ft_Nationality = 9,
        ft_Nationality_Code = 10,
        ft_Race_Ethnicity = 11,
        ft_Nationality_Code_Numeric = 12,
        ft_Document_Number = 13,
        ft_Personal_Number = 14,
        ft_Date_of_Expiry = 15,
        ft_Issuing_State_Code = 16,
        ft_Issuing_State_Name = 17,
        ft_Date_of_Issue = 18,
        ft_Document_Class_Code = 19,
        ft_Address_City = 20,
        ft_Address_Jurisdiction_Code = 21,
        ft_Address_Postal_Code = 22
    }
}
