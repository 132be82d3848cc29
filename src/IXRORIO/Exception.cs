/*
 * Defines the exception that the PDF2Text wrapper throws when a native call reports failure,
 * carrying that status as an ErrorCode. The enum groups codes into bands by thousands: small
 * values for general errors, bands starting at 1001, 2001, 3001 and 4001 named by prefix, and 5001
 * for Unmapped. Both constructors only store the code, and GetErrorCode reads it back.
 */
using System;

namespace IXRORIO
{
  /// <summary>
  /// Shares its name with System.Exception; code that imports the IXRORIO namespace must qualify
  /// one of them to avoid ambiguity.
  /// </summary>
  public class Exception : System.Exception
  {
    /// <summary>
    /// The underlying type is uint to match the native status values. Members inside each band are
    /// defined as offsets from the band's first member, so CELAborted is 1001 + 13 = 1014 and
    /// PCVOCRLicense is 3001 + 26 = 3027. Inserting a member in the middle of a band would change
    /// the value of each member after it, and a given uint passed to the constructor would then map
    /// to a different name.
    /// </summary>
    public enum ErrorCode : uint
    {
      Unknown = 1,
      WrongParam = 2,
      WrongFormat = 3,
      NoLicense = 4,
      UnrecognizedFileType = 5,
      ItemtNotFound = 6,
      NotInitialized = 7,
      Inconsistency = 8,
      Busy = 9,
      CELWrongParam = (1001),
      CELSystem = (CELWrongParam + 1),
      CELNotEnoughResources = (CELWrongParam + 2),
      CELFileSystem = (CELWrongParam + 3),
      CELNotEnoughMemory = (CELWrongParam + 4),
      CELWrongFormat = (CELWrongParam + 5),
      CELItemNotFound = (CELWrongParam + 6),
      CELItemAlreadyExists = (CELWrongParam + 7),
      CELExternalResourceNotFound = (CELWrongParam + 8),
      CELInconsistency = (CELWrongParam + 9),
      CELUnknown = (CELWrongParam + 10),
      CELNotInitialized = (CELWrongParam + 11),
      CELOperationNotAvailable = (CELWrongParam + 12),
      CELAborted = (CELWrongParam + 13),
      CELJavaScriptEngineFailure = (CELWrongParam + 14),
      LMLWrongParam = (2001),
      LMLWrongFormat = (LMLWrongParam + 1),
      LMLItemNotFound = (LMLWrongParam + 2),
      LMLInconsistency = (LMLWrongParam + 3),
      LMLUnknown = (LMLWrongParam + 4),
      LMLOperationNotAvailable = (LMLWrongParam + 5),
      LMLInvalidPIN = (LMLWrongParam + 6),
      LMLMissingUpgradePINBro = (LMLWrongParam + 7),
      LMLClockTampering = (LMLWrongParam + 8),
      LMLDataTampering = (LMLWrongParam + 9),
      LMLBadLicense = (LMLWrongParam + 10),
      PCVUnknown = (3001),
      PCVNotImplemented = (PCVUnknown + 1),
      PCVNotEnoughMemory = (PCVUnknown + 2),
      PCVOutOfRange = (PCVUnknown + 3),
      PCVInconsistency = (PCVUnknown + 4),
      PCVItemNotFound = (PCVUnknown + 5),
      PCVWrongParam = (PCVUnknown + 6),
      PCVOperationNotAvailable = (PCVUnknown + 7),
      PCVNotInitialized = (PCVUnknown + 8),
      PCVNotEnoughResources = (PCVUnknown + 9),
      PCVWrongFormat = (PCVUnknown + 10),
      PCVExternalResourceNotFound = (PCVUnknown + 11),
      PCVAborted = (PCVUnknown + 12),
      PCVTeighaEngineFailure = (PCVUnknown + 13),
      PCVOutDocCannotFitData = (PCVUnknown + 14),
      PCVNothingToConvert = (PCVUnknown + 15),
      PCVFeatureNotAvailable = (PCVUnknown + 16),
      PCVMLCannotTrain = (PCVUnknown + 17),
      PCVMLUncertainMatch = (PCVUnknown + 18),
      PCVPDFStructure = (PCVUnknown + 19),
      PCVPDFSyntax = (PCVUnknown + 20),
      PCVFileCreate = (PCVUnknown + 21),
      PCVFileOpen = (PCVUnknown + 22),
      PCVFileSave = (PCVUnknown + 23),
      PCVFileIO = (PCVUnknown + 24),
      PCVOCREngineFailure = (PCVUnknown + 25),
      PCVOCRLicense = (PCVUnknown + 26),
      PCVOCREngineLoad = (PCVUnknown + 27),
      PCVOCREngineModules = (PCVUnknown + 28),
      PCVOCRImageLoad = (PCVUnknown + 29),
      PCVOCRImagePreProcessing = (PCVUnknown + 30),
      PCVOCRLanguageSupport = (PCVUnknown + 31),
      PCVOCRPageRecognition = (PCVUnknown + 32),
      PCVOCRPageSynthesis = (PCVUnknown + 33),
      PCVMSOfficeNotFound = (PCVUnknown + 34),
      PCVMSOfficeNotSupportedVersion = (PCVUnknown + 35),
      PCVJavaScriptEngineFailure = (PCVUnknown + 36),
      PCVCannotMapCharacter = (PCVUnknown + 37),
      PCVObsoleteFeature = (PCVUnknown + 38),
      PDLUnknown = (4001),
      PDLNotImplemented = (PDLUnknown + 1),
      PDLNotEnoughMemory = (PDLUnknown + 2),
      PDLOutOfRange = (PDLUnknown + 3),
      PDLInconsistency = (PDLUnknown + 4),
      PDLObjectNotFound = (PDLUnknown + 5),
      PDLObjectAlreadyExists = (PDLUnknown + 6),
      PDLWrongParam = (PDLUnknown + 7),
      PDLSmallBuffer = (PDLUnknown + 8),
      PDLObjNotSupportedOperation = (PDLUnknown + 9),
      PDLCannotMapCharacter = (PDLUnknown + 10),
      PDLNotInitialized = (PDLUnknown + 11),
      PDLNotEnoughResources = (PDLUnknown + 12),
      PDLObjectBusy = (PDLUnknown + 13),
      PDLWrongFormat = (PDLUnknown + 14),
      PDLMissingResource = (PDLUnknown + 15),
      PDLResourceDamaged = (PDLUnknown + 16),
      PDLPDFStructure = (PDLUnknown + 17),
      PDLPDFSyntax = (PDLUnknown + 18),
      PDLPDFObjectDamaged = (PDLUnknown + 19),
      PDLPDFResourceDamaged = (PDLUnknown + 20),
      PDLPDFStreamCorrupted = (PDLUnknown + 21),
      PDLPDFUnsupportedFeature = (PDLUnknown + 22),
      PDLPDFCRTTableFull = (PDLUnknown + 23),
      PDLPDFIncompatibleVersion = (PDLUnknown + 24),
      PDLPDFWrongPassword = (PDLUnknown + 25),
      PDLPDFNoSecHandler = (PDLUnknown + 26),
      PDLPDFIncompatibleSecHandler = (PDLUnknown + 27),
      PDLPSStructure = (PDLUnknown + 28),
      PDLPSSyntax = (PDLUnknown + 29),
      PDLPSStackUnderflow = (PDLUnknown + 30),
      PDLPSStackOverflow = (PDLUnknown + 31),
      PDLPSTypeCheck = (PDLUnknown + 32),
      PDLPSRangeCheck = (PDLUnknown + 33),
      PDLPSUndefinedResult = (PDLUnknown + 34),
      PDLImgUnrecognizedFormat = (PDLUnknown + 35),
      PDLFileOpen = (PDLUnknown + 36),
      PDLFileSave = (PDLUnknown + 37),
      PDLFileCreate = (PDLUnknown + 38),
      PDLFileIO = (PDLUnknown + 39),
      PDLFileReadOnly = (PDLUnknown + 40),
      PDLFileNotOpen = (PDLUnknown + 41),
      PDLMMGeneralFailure = (PDLUnknown + 42),
      PDLMMInconsistency = (PDLUnknown + 43),
      PDLFormNoData = (PDLUnknown + 44),
      /// <summary>
      /// Unmapped stands alone at 5001, with no offset members after it.
      /// </summary>
      Unmapped = (5001),
    }

    /// <summary>
    /// This field is protected so derived types can set or change the code. No base constructor
    /// receives a message, so Message keeps the default text of System.Exception and the code is
    /// the only error detail.
    /// </summary>
    protected ErrorCode errorCode;

    /// <summary>
    /// The cast performs no range check. A uint with no named member, such as 0 or 1500, is stored
    /// unchanged, and GetErrorCode then returns an unnamed ErrorCode whose ToString yields the
    /// number.
    /// </summary>
    public Exception(uint errorCode)
    {
      this.errorCode = (ErrorCode)errorCode;
    }

    public Exception(ErrorCode errorCode)
    {
      this.errorCode = errorCode;
    }

    /// <summary>
    /// Returns the code as a constructor stored it, or as a derived type later set it through the
    /// protected field.
    /// </summary>
    public ErrorCode GetErrorCode()
    {
      return errorCode;
    }
  }
}
