/*
 * Declares the managed side of a COM document-reader component. It holds integer enums for error
 * codes, result types and light sources, the IRegulaReader interface bound to the COM object by
 * GUID and dispatch ID, and delegate types for its notification, processing-started and
 * processing-finished events. No interface member takes or returns an enum type, so enum values
 * must be cast to int at each call. Results come back as object values marshalled from COM
 * VARIANTs, and the caller must cast them to the type it expects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace READERDEMO
{
    /// <summary>
    /// The values are not contiguous (5, 7, 8 and 79 have no name, for example), so code must
    /// compare against named members rather than a range. An unlisted int still casts to this enum
    /// without error and then prints as a bare number.
    /// </summary>
    [Guid("467A9DC1-8B4C-4019-9B60-6B6B518DDBE9")]
    public enum eRPRM_ErrorCodes
    {
        RPRM_Error_NoError = 0,
        RPRM_Error_AlreadyDone = 1,
        RPRM_Error_NoGraphManager = 2,
        RPRM_Error_CantRegisterMessages = 3,
        RPRM_Error_NoServiceManager = 4,
        RPRM_Error_CantConnectServiceManager = 6,
        RPRM_Error_CantCreateDeviceLibraryEvent = 9,
        RPRM_Error_InvalidParameter = 12,
        RPRM_Error_NotInitialized = 13,
        RPRM_Error_Busy = 14,
        RPRM_Error_NotEnoughMemory = 17,
        RPRM_Error_BadVideo = 20,
        RPRM_Error_ScanAborted = 21,
        RPRM_Error_CantRecognizeDocumentType = 22,
        RPRM_Error_CantSetupSensor = 24,
        RPRM_Error_NotTrueColorDesktop = 25,
        RPRM_Error_NotAvailable = 26,
        RPRM_Error_DeviceError = 27,
        RPRM_Error_DeviceDisconnected = 32,
        RPRM_Error_WrongThreadContext = 48,
        RPRM_Error_COMServers = 49,
        RPRM_Error_NoDocumentReadersFound = 50,
        RPRM_Error_NoTranslationMngr = 51,
        RPRM_Error_NoActiveDevice = 52,
        RPRM_Error_ConnectingDevice = 53,
        RPRM_Error_Failed = 54,
        RPRM_Error_LightIsNotAllowed = 55,
        RPRM_Error_ImageIOError = 56,
        RPRM_Error_CantStoreCalibrationData = 57,
        RPRM_Error_DeviceNotCalibrated = 58,
        RPRM_Error_CantCompensateDistortion = 59,
        RPRM_Error_OperationCancelled = 60,
        RPRM_Error_CantLocateDocumentBounds = 61,
        RPRM_Error_CantRefineImages = 62,
        RPRM_Error_CantCropRotateImages = 63,
        RPRM_Error_IncompleteImagesList = 64,
        RPRM_Error_CantReadMRZ = 65,
        RPRM_Error_CantFindBarcodes = 66,
        RPRM_Error_DeviceIDNotSupported = 67,
        RPRM_Error_DeviceIDNotStored = 68,
        RPRM_Error_DeviceDriver = 69,
        RPRM_Error_Calibration_OpenLid = 70,
        RPRM_Error_Calibration_Brightness = 71,
        RPRM_Error_Calibration_WhiteBalance = 72,
        RPRM_Error_Calibration_TargetPosition = 73,
        RPRM_Error_Calibration_LightBlank = 74,
        RPRM_Error_Calibration_LightDistortion = 75,
        RPRM_Error_Calibration_LightLevel = 76,
        RPRM_Error_Calibration_LightLevelHigh = 77,
        RPRM_Error_Calibration_LightLevelLow = 78,
        RPRM_Error_8305CameraAbsent = 80,
        RPRM_Error_NotImplemented = 81,
        RPRM_Error_RemoveDocument = 82,
        RPRM_Error_BadDataFile = 83,
        RPRM_Error_BadInputImage = 84
    }

    /// <summary>
    /// These codes also have gaps, and DocumentPosition sits at 85, far past the rest.
    /// RegulaCardReaderResult uses these values, cast to int, as keys into its XML dictionary.
    /// </summary>
    [Guid("B665A813-C39E-43E3-A2E4-7BA92BD90474")]
    public enum eRPRM_ResultType
    {
        RPRM_ResultType_Empty = 0,
        RPRM_ResultType_RawImage = 1,
        RPRM_ResultType_FileImage = 2,
        RPRM_ResultType_MRZ_OCR_Extended = 3,
        RPRM_ResultType_BarCodes = 5,
        RPRM_ResultType_Graphics = 6,
        RPRM_ResultType_MRZ_TestQuality = 7,
        RPRM_ResultType_DocumentTypesCandidates = 8,
        RPRM_ResultType_ChosenDocumentTypeCandidate = 9,
        RPRM_ResultType_DocumentsInfoList = 10,
        RPRM_ResultType_OCRLexicalAnalyze = 15,
        RPRM_ResultType_RawUncroppedImage = 16,
        RPRM_ResultType_Visual_OCR_Extended = 17,
        RPRM_ResultType_BarCodes_TextData = 18,
        RPRM_ResultType_BarCodes_ImageData = 19,
        RPRM_ResultType_Authenticity = 20,
        RPRM_ResultType_EOSImage = 23,
        RPRM_ResultType_BayerImage = 24,
        RPRM_ResultType_MagneticStripe = 25,
        RPRM_ResultType_MagneticStripe_TextData = 26,
        RPRM_ResultType_FieldFileImage = 27,
        RPRM_ResultType_DatabaseCheck = 28,
        RPRM_ResultType_FingerprintTemplateISO = 29,
        RPRM_ResultType_InputImageQuality = 30,
        RPRM_ResultType_DocumentPosition = 85
    }

    /// <summary>
    /// Most values are single bits, so lights can be combined with bitwise OR. The enum has no
    /// [Flags] attribute, so ToString on a combination with no named member prints a plain number.
    /// </summary>
    [Guid("312E8C14-D83D-41AA-AB88-C8F059A216BB")]
    public enum eRPRM_Lights
    {
        RPRM_Light_OFF = 0,
        RPRM_Light_OVI = 1,
        RPRM_Light_White_Top = 2,
        RPRM_Light_White_Side = 4,
        RPRM_Light_White_Front = 8388608,
        RPRM_Light_IR_Top = 8,
        RPRM_Light_IR_Side = 16,
        RPRM_Light_IR_Front = 16777216,
        /// <summary>
        /// IR_870 shares 16777216 with IR_Front, so the two names are interchangeable and cannot
        /// both be case labels in one switch.
        /// </summary>
        RPRM_Light_IR_870 = 16777216,
        RPRM_Light_White_Gray = 33554432,
        RPRM_Light_OVD = 67108864,
        RPRM_Light_UV = 128,
        RPRM_Light_IR_Luminescence = 256,
        RPRM_Light_AXIAL_White_Front = 512,
        RPRM_Light_AXIAL_White_Left = 1024,
        RPRM_Light_AXIAL_White_Right = 2048,
        RPRM_Light_IR_720 = 4096,
        RPRM_Light_IR_940 = 8192,
        RPRM_Light_Transmitted = 32,
        RPRM_Light_Transmitted_IR = 64,
        RPRM_Light_AntiStokes = 65536,
        /// <summary>
        /// The Full members are OR combinations: White_Full 6 is White_Top 2 | White_Side 4,
        /// IR_Full 24 is IR_Top 8 | IR_Side 16, and AXIAL_White_Full 3072 is Left 1024 | Right
        /// 2048.
        /// </summary>
        RPRM_Light_White_Full = 6,
        RPRM_Light_IR_Full = 24,
        RPRM_Light_AXIAL_White_Full = 3072,
        /// <summary>
        /// IR_Bottom equals Transmitted_IR (64) and White_Bottom equals Transmitted (32), so
        /// turning 32 or 64 back into a name may yield either alias.
        /// </summary>
        RPRM_Light_IR_Bottom = 64,
        RPRM_Light_White_Bottom = 32
    }

    /// <summary>
    /// ComImport with this Guid binds the interface to the COM interface of that ID. With no
    /// InterfaceType attribute it is treated as dual, so early-bound calls go through vtable slots
    /// in declaration order, while each DispId names the member for IDispatch late binding.
    /// Reordering members therefore changes which native slot a call reaches.
    /// </summary>
    [ComImport]
    [Guid("B11067CA-33CB-4097-B677-30A4DE79DFF2")]
    public interface IRegulaReader
    {
        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Connect();

        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect();

        [DispId(217)]
        bool AutoConnect
        {
            [DispId(217)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(217)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(229)]
        bool CanScan
        {
            [DispId(229)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(247)]
        bool IsDeviceReady
        {
            [DispId(247)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The int argument and result cross COM unchanged; nothing on the managed side checks that
        /// AType is a defined result type.
        /// </summary>
        [DispId(251)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int IsReaderResultTypeAvailable([In] int AType);

        
        /// <summary>
        /// The VARIANT result is unwrapped to object. The default AOutput of 0 is compiled into
        /// each call site, so changing it affects only callers that are recompiled.
        /// </summary>
        [DispId(257)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object CheckReaderResultXML([In] int AType, [In] int AIdx, [In] int AOutput = 0);

        [DispId(299)]
        bool ShowTrayIcon
        {
            [DispId(299)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(299)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// AFolder is marshalled as a VARIANT, so the compiler accepts any object here, and a value
        /// the marshaller cannot convert fails only at run time.
        /// </summary>
        [DispId(300)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int DoProcessImages([In][MarshalAs(UnmanagedType.Struct)] object AFolder);
          
        [DispId(311)]
        int VideoMode
        {
            [DispId(311)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(311)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(329)]
        int ProcessResultCode
        {
            [DispId(329)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(245)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ClearResults();

        /// <summary>
        /// Returns a VARIANT as object, so the caller must know and cast the concrete type it
        /// holds.
        /// </summary>
        [DispId(350)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetReaderFileImageByLightIndex([In] int ALight);

        [DispId(362)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetMRZLines();

        [DispId(367)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetBarcodeModuleCount();

        [DispId(368)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetBarcodeModuleDataByIdx([In] int AIdx);

        /// <summary>
        /// Image and format both cross as VARIANTs, which leaves their types unchecked until the
        /// COM call runs; the light and page arguments are plain ints.
        /// </summary>
        [DispId(392)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int AppendImage([In][MarshalAs(UnmanagedType.Struct)] object AImage, [In][MarshalAs(UnmanagedType.Struct)] object AFormat, [In] int ALightType, [In] int APageIndex);
    }

    /// <summary>
    /// Both event arguments arrive as raw ints with no enum type attached, so handlers must map
    /// them to meaning themselves.
    /// </summary>
    public delegate void IRegulaReaderEvents_OnNotificationOpticalEventHandler([In] int ACode, [In] int AValue);

    public delegate void IRegulaReaderEvents_OnProcessingFinishedEventHandler();

    public delegate void IRegulaReaderEvents_OnProcessingStartedEventHandler();
}
