/*
 * Wraps a native PDF-to-presentation conversion library for .NET: private P/Invoke declarations
 * map each exported function, and the public static methods and the nested Document class forward
 * to them. Every native call except teardown returns a 32-bit status. Verify turns a nonzero
 * status into an IXRORIO.Exception, so callers see failures as exceptions instead of codes.
 * Document holds one native handle, filled in by the open call and passed back by every later
 * per-document call. Close clears that handle, so a repeated close or the finalizer skips the
 * native release. The exception type carries the status as an ErrorCode enum, grouped by
 * subsystem.
 */
using System;
using System.Runtime.InteropServices;

public abstract class PDF2PowerPoint
{
    #region DllImport

    /// <summary>
    /// The PIN is marshalled as an ANSI string by its own MarshalAs, which overrides the Unicode
    /// CharSet that the path arguments use. ExactSpelling makes the runtime look up only the exact
    /// entry point name.
    /// </summary>
    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointInitialize")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Initialize_(
        [In, MarshalAs(UnmanagedType.LPStr)] string pin);


    /// <summary>
    /// One-shot conversion by file path. The managed name Convert_ is shared with the handle-based
    /// import below, and overload resolution tells them apart by the first argument: string here,
    /// uint there. The password, like the PIN, is sent as an ANSI string.
    /// </summary>
    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPoint")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Convert_(
        [In, MarshalAs(UnmanagedType.LPWStr)] string inFilePath,
        [In, MarshalAs(UnmanagedType.LPWStr)] string outFilePath,
        [In, MarshalAs(UnmanagedType.U1)] byte format,
        [In, MarshalAs(UnmanagedType.LPWStr)] string templateFilePath,
        [In, MarshalAs(UnmanagedType.LPStr)] string password);


    /// <summary>
    /// docID is passed by reference and written by the native side. Document's constructor passes
    /// its own field, so the handle lands there directly.
    /// </summary>
    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointOpen")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Open_(
        [In, MarshalAs(UnmanagedType.LPWStr)] string inFilePath,
        [MarshalAs(UnmanagedType.U4)] ref uint docID,
        [In, MarshalAs(UnmanagedType.LPWStr)] string templateFilePath,
        [In, MarshalAs(UnmanagedType.LPStr)] string password);


    /// <summary>
    /// The count comes back through the ref argument, and the return value is only the status.
    /// </summary>
    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointGetPagesNum")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint GetPagesNum_(
        [In, MarshalAs(UnmanagedType.U4)] uint docID,
        [MarshalAs(UnmanagedType.U4)] ref uint pagesNum);


    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointSelectPage")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint SelectPage_(
        [In, MarshalAs(UnmanagedType.U4)] uint docID,
        [In, MarshalAs(UnmanagedType.U4)] uint pageNo);


    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointSelectPageRange")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint SelectPageRange_(
        [In, MarshalAs(UnmanagedType.U4)] uint docID,
        [In, MarshalAs(UnmanagedType.U4)] uint firstPageNo,
        [In, MarshalAs(UnmanagedType.U4)] uint lastPageNo);


    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointRemoveSelection")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint RemoveSelection_(
        [In, MarshalAs(UnmanagedType.U4)] uint docID);


    /// <summary>
    /// Handle-based overload of Convert_. Unlike the path form, it takes no password; Open_ is the
    /// only handle-based import that takes one.
    /// </summary>
    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointConvert")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Convert_(
        [In, MarshalAs(UnmanagedType.U4)] uint docID,
        [In, MarshalAs(UnmanagedType.LPWStr)] string outFilePath,
        [In, MarshalAs(UnmanagedType.U1)] byte format,
        [In, MarshalAs(UnmanagedType.LPWStr)] string templateFilePath);


    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointClose")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Close_(
        [In, MarshalAs(UnmanagedType.U4)] uint docID);


    /// <summary>
    /// This is the only import with no status result, so UnInitialize has nothing to pass to
    /// Verify.
    /// </summary>
    [DllImport("PDF2PowerPoint.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PDF2PowerPointUnInitialize")]
    private static extern void UnInitialize_();

    #endregion

    #region Public Methods
    //@{

    public static void Initialize(string password)
    {
        Verify(Initialize_(password));
    }

    /// <summary>
    /// These byte values go straight to the native format argument. Each pair of names aliases one
    /// value, so PPTX equals MSPowerPoint2007, and ToString may print either name.
    /// </summary>
    public enum Format : byte
    {
        MSPowerPoint2007 = 1,
        PPTX = 1,
        OOImpress = 2,
        ODP = 2,
    }

    /// <summary>
    /// Empty-string defaults are forwarded as they are, not as null. The native side therefore
    /// receives a pointer to an empty string for an unused template or password.
    /// </summary>
    public static void Convert(string inFilePath, string outFilePath, Format format, string templateFilePath = "", string password = "")
    {
        Verify(Convert_(inFilePath, outFilePath, (byte)format, templateFilePath, password));
    }

    public static void UnInitialize()
    {
        UnInitialize_();
    }
    /// <summary>
    /// Zero is the only success status. Any other value is wrapped, even one ErrorCode does not
    /// name, because the enum cast in the exception constructor does not check it. For example,
    /// 0x3EA becomes ErrorCode.CELSystem, while 0x10 keeps its raw numeric value.
    /// </summary>
    private static void Verify(uint errorCode)
    {
        if (errorCode != 0)
        {
            throw new IXRORIO.Exception(errorCode);
        }
    }

    /// <summary>
    /// Owns one opened document handle. Page count, selection and Convert all pass docID back to
    /// the native side. None of them checks in managed code whether the document is still open, so
    /// after Close they send 0.
    /// </summary>
    public class Document
    {

        public Document(string inFilePath, string templateFilePath = "", string password = "")
        {
            // docID is still 0 from its initializer when the native open runs. If the open fails,
            // Verify throws, but the object is still finalized; there, Close skips the native
            // release as long as docID stayed 0.
            Verify(Open_(inFilePath, ref docID, templateFilePath, password));
        }

        /// <summary>
        /// Releases the native handle when Close was not called explicitly. After a successful
        /// explicit Close, docID is 0 and this does nothing. A failing native close is dropped here,
        /// since an exception on the finalizer thread would end the process.
        /// </summary>
        ~Document()
        {
            try
            {
                Close();
            }
            catch (IXRORIO.Exception)
            {
            }
        }

        public uint GetPagesNum()
        {
            // pagesNum is returned only after Verify passes, so a failed query throws instead of
            // returning this initial 0.
            uint pagesNum = 0;

            Verify(GetPagesNum_(docID, ref pagesNum));

            return pagesNum;
        }

        public void SelectPage(uint pageNo)
        {
            Verify(SelectPage_(docID, pageNo));
        }

        /// <summary>
        /// Both bounds are forwarded without a managed check, and any rule on their order or range
        /// is up to the native side. A nonzero status from it still surfaces through Verify.
        /// </summary>
        public void SelectPageRange(uint firstPageNo, uint lastPageNo)
        {
            Verify(SelectPageRange_(docID, firstPageNo, lastPageNo));
        }

        public void RemoveSelection()
        {
            Verify(RemoveSelection_(docID));
        }

        public void Convert(string outFilePath, Format format, string templateFilePath = "")
        {
            // (byte)format keeps the enum's underlying value, so PPTX sends 1 and ODP sends 2.
            Verify(Convert_(docID, outFilePath, (byte)format, templateFilePath));
        }

        public void Close()
        {
            if (docID != 0)
            {
                // Verify runs before the reset. If the native close fails, docID keeps its value,
                // and a later Close or the finalizer tries again.
                Verify(Close_(docID));
                docID = 0;
            }
        }
        /// <summary>
        /// Zero means no open handle, and both Close and the finalizer rely on that.
        /// </summary>
        private uint docID = 0;
    }
    //@}
    #endregion
}

namespace IXRORIO
{
    /// <summary>
    /// This is IXRORIO.Exception, not System.Exception. The base constructor gets no message, so
    /// Message keeps its default text.
    /// </summary>
    public class Exception : System.Exception
    {
        /// <summary>
        /// Takes the raw status from Verify. The cast keeps values outside the enum as plain
        /// numbers instead of rejecting them.
        /// </summary>
        public Exception(uint errorCode)
        {
            this.errorCode = (ErrorCode)errorCode;
        }

        public Exception(ErrorCode errorCode)
        {
            this.errorCode = errorCode;
        }

        public ErrorCode GetErrorCode()
        {
            return errorCode;
        }

        /// <summary>
        /// The codes fall into blocks, each starting one past a multiple of 1000: 0x3E9 is 1001,
        /// 0x7D1 is 2001, 0xBB9 is 3001, 0xFA1 is 4001 and 0x1389 is 5001. The general codes start
        /// at 1. No member is 0, and Verify never builds an exception from 0.
        /// </summary>
        public enum ErrorCode : UInt32
        {
            // General
            Unknown = 0x00000001,
            WrongParam = 0x00000002,
            WrongFormat = 0x00000003,
            NoLicense = 0x00000004,
            UnrecognizedFileType = 0x00000005,
            ItemtNotFound = 0x00000006,
            NotInitialized = 0x00000007,
            Inconsistency = 0x00000008,
            Busy = 0x00000009,
            // CELib error codes
            CELWrongParam = 0x000003E9,
            CELSystem = 0x000003EA,
            CELNotEnoughResources = 0x000003EB,
            CELFileSystem = 0x000003EC,
            CELNotEnoughMemory = 0x000003ED,
            CELWrongFormat = 0x000003EE,
            CELItemNotFound = 0x000003EF,
            CELItemAlreadyExists = 0x000003F0,
            CELExternalResourceNotFound = 0x000003F1,
            CELInconsistency = 0x000003F2,
            CELUnknown = 0x000003F3,
            CELNotInitialized = 0x000003F4,
            CELOperationNotAvailable = 0x000003F5,
            CELAborted = 0x000003F6,
            CELJavaScriptEngineFailure = 0x000003F7,

            // LML error codes

            LMLWrongParam = 0x000007D1,
            LMLWrongFormat = 0x000007D2,
            LMLItemNotFound = 0x000007D3,
            LMLInconsistency = 0x000007D4,
            LMLUnknown = 0x000007D5,
            LMLOperationNotAvailable = 0x000007D6,
            LMLInvalidPIN = 0x000007D7,
            LMLMissingUpgradePINBro = 0x000007D8,
            LMLClockTampering = 0x000007D9,
            LMLDataTampering = 0x000007DA,
            LMLBadLicense = 0x000007DB,

            //PCVCpp error codes

            PCVUnknown = 0x00000BB9,
            PCVNotImplemented = 0x00000BBA,
            PCVNotEnoughMemory = 0x00000BBB,
            PCVOutOfRange = 0x00000BBC,
            PCVInconsistency = 0x00000BBD,
            PCVItemNotFound = 0x00000BBE,
            PCVWrongParam = 0x00000BBF,
            PCVOperationNotAvailable = 0x00000BC0,
            PCVNotInitialized = 0x00000BC1,

            PCVNotEnoughResources = 0x00000BC2,
            PCVWrongFormat = 0x00000BC3,
            PCVExternalResourceNotFound = 0x00000BC4,
            PCVAborted = 0x00000BC5,

            PCVTeighaEngineFailure = 0x00000BC6,
            PCVOutDocCannotFitData = 0x00000BC7,
            PCVNothingToConvert = 0x00000BC8,
            PCVFeatureNotAvailable = 0x00000BC9,
            PCVMLCannotTrain = 0x00000BCA,
            PCVMLUncertainMatch = 0x00000BCB,
            PCVPDFStructure = 0x00000BCC,
            PCVPDFSyntax = 0x00000BCD,

            PCVFileCreate = 0x00000BCE,
            PCVFileOpen = 0x00000BCF,
            PCVFileSave = 0x00000BD0,
            PCVFileIO = 0x00000BD1,
            PCVOCREngineFailure = 0x00000BD2,
            PCVOCRLicense = 0x00000BD3,
            PCVOCREngineLoad = 0x00000BD4,
            PCVOCREngineModules = 0x00000BD5,
            PCVOCRImageLoad = 0x00000BD6,
            PCVOCRImagePreProcessing = 0x00000BD7,
            PCVOCRLanguageSupport = 0x00000BD8,
            PCVOCRPageRecognition = 0x00000BD9,
            PCVOCRPageSynthesis = 0x00000BDA,
            PCVMSOfficeNotFound = 0x00000BDB,
            PCVMSOfficeNotSupportedVersion = 0x00000BDC,
            PCVJavaScriptEngineFailure = 0x00000BDD,
            PCVCannotMapCharacter = 0x00000BDE,
            PCVObsoleteFeature = 0x00000BDF,

            //PDFL error codes

            PDLUnknown = 0x00000FA1,
            PDLNotImplemented = 0x00000FA2,
            PDLNotEnoughMemory = 0x00000FA3,
            PDLOutOfRange = 0x00000FA4,
            PDLInconsistency = 0x00000FA5,
            PDLObjectNotFound = 0x00000FA6,
            PDLObjectAlreadyExists = 0x00000FA7,
            PDLWrongParam = 0x00000FA8,
            PDLSmallBuffer = 0x00000FA9,
            PDLObjNotSupportedOperation = 0x00000FAA,
            PDLCannotMapCharacter = 0x00000FAB,
            PDLNotInitialized = 0x00000FAC,
            PDLNotEnoughResources = 0x00000FAD,
            PDLObjectBusy = 0x00000FAE,
            PDLWrongFormat = 0x00000FAF,
            PDLMissingResource = 0x00000FB0,
            PDLResourceDamaged = 0x00000FB1,
            PDLPDFStructure = 0x00000FB2,
            PDLPDFSyntax = 0x00000FB3,
            PDLPDFObjectDamaged = 0x00000FB4,
            PDLPDFResourceDamaged = 0x00000FB5,
            PDLPDFStreamCorrupted = 0x00000FB6,
            PDLPDFUnsupportedFeature = 0x00000FB7,
            PDLPDFCRTTableFull = 0x00000FB8,
            PDLPDFIncompatibleVersion = 0x00000FB9,
            PDLPDFWrongPassword = 0x00000FBA,
            PDLPDFNoSecHandler = 0x00000FBB,
            PDLPDFIncompatibleSecHandler = 0x00000FBC,

            PDLPSStructure = 0x00000FBD,
            PDLPSSyntax = 0x00000FBE,
            PDLPSStackUnderflow = 0x00000FBF,
            PDLPSStackOverflow = 0x00000FC0,
            PDLPSTypeCheck = 0x00000FC1,
            PDLPSRangeCheck = 0x00000FC2,
            PDLPSUndefinedResult = 0x00000FC3,
            PDLImgUnrecognizedFormat = 0x00000FC4,

            PDLFileOpen = 0x00000FC5,
            PDLFileSave = 0x00000FC6,
            PDLFileCreate = 0x00000FC7,
            PDLFileIO = 0x00000FC8,
            PDLFileReadOnly = 0x00000FC9,
            PDLFileNotOpen = 0x00000FCA,
            PDLMMGeneralFailure = 0x00000FCB,
            PDLMMInconsistency = 0x00000FCC,
            PDLFormNoData = 0x00000FCD,

            // Proprietary error codes
            Unmapped = 0x00001389,
        };

        /// <summary>
        /// Set by the constructors. It is protected, so derived types can read it directly as well
        /// as through GetErrorCode.
        /// </summary>
        protected ErrorCode errorCode;
    };
}
