/*
 * Wraps the exports of the native PDF2Text.dll through P/Invoke. A file can either be converted in
 * one static call, or be opened as a Document that is then queried, page-selected and converted
 * through a native handle. Document keeps that handle in docID. Close releases it at most once,
 * and the finalizer calls Close as a fallback. UnInitialize returns no status, so it is the one
 * public call that skips Verify.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Static wrapper over the native PDF2Text engine; every entry point returns a uint status where
/// zero means success, and Verify turns any other value into a IXRORIO.Exception.
/// </summary>
public abstract class PDF2Text
{
  /// <summary>
  /// The pin is marshalled as a narrow ANSI string (LPStr), while file paths are wide strings
  /// (LPWStr); the per-parameter MarshalAs overrides CharSet.Unicode. ExactSpelling makes the
  /// runtime look up the entry point name exactly, without trying A or W suffixes.
  /// </summary>
  [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextInitialize")]
  [return: MarshalAs(UnmanagedType.U4)]
  private static extern uint Initialize_
    (
      [MarshalAs(UnmanagedType.LPStr)] string pin
    );

  /// <summary>
  /// This shares the managed name Convert_ with the Document overload. The differing parameter
  /// lists keep the two apart, and EntryPoint binds each to its own native export. The password is
  /// also passed as LPStr.
  /// </summary>
  [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2Text")]
  [return: MarshalAs(UnmanagedType.U4)]
  private static extern uint Convert_
    (
      [MarshalAs(UnmanagedType.LPWStr)] string inFilePath,
      [MarshalAs(UnmanagedType.LPWStr)] string outFilePath,
      [MarshalAs(UnmanagedType.LPWStr)] string templateFilePath,
      [MarshalAs(UnmanagedType.LPStr)] string password
    );

  public class Document
  {
    /// <summary>
    /// Zero marks a Document with no open native handle. Close checks for it so that the handle is
    /// released at most once.
    /// </summary>
    private uint docID = 0;

    /// <summary>
    /// The native side writes the new handle into docID through the ref parameter.
    /// </summary>
    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextOpen")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Open_
      (
        [MarshalAs(UnmanagedType.LPWStr)] string inFilePath,
        [MarshalAs(UnmanagedType.U4)] ref uint docID,
        [MarshalAs(UnmanagedType.LPWStr)] string templateFilePath,
        [MarshalAs(UnmanagedType.LPStr)] string password
      );
 
    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextGetPagesNum")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint GetPagesNum_
      (
        [MarshalAs(UnmanagedType.U4)] uint   docID,
        [MarshalAs(UnmanagedType.U4)] ref uint pagesNum
      );

    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextSelectPage")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint SelectPage_
      (
        [MarshalAs(UnmanagedType.U4)] uint docID,
        [MarshalAs(UnmanagedType.U4)] uint pageNo
      );

    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextSelectPageRange")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint SelectPageRange_
      (
        [MarshalAs(UnmanagedType.U4)] uint docID,
        [MarshalAs(UnmanagedType.U4)] uint firstPageNo,
        [MarshalAs(UnmanagedType.U4)] uint lastPageNo
      );

    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextRemoveSelection")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint RemoveSelection_
      (
        [MarshalAs(UnmanagedType.U4)] uint docID
      );

    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextConvert")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Convert_
      (
        [MarshalAs(UnmanagedType.U4)] uint docID,
        [MarshalAs(UnmanagedType.LPWStr)] string outFilePath,
        [MarshalAs(UnmanagedType.LPWStr)] string templateFilePath
      );

    [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextClose")]
    [return: MarshalAs(UnmanagedType.U4)]
    private static extern uint Close_
      (
        [MarshalAs(UnmanagedType.U4)] uint docID
      );

    /// <summary>
    /// If Open_ reports failure, Verify throws out of the constructor. The instance is still
    /// finalized later, and the finalizer closes only when docID is nonzero.
    /// </summary>
    public Document(string inFilePath, string templateFilePath = "", string password = "")
    {
      Verify(Open_(inFilePath, ref docID, templateFilePath, password));
    }

    ~Document()
    {
      // Runs on the finalizer thread, where an exception would end the process, so an error that
      // Close_ reports here is dropped.
      try
      {
        Close();
      }
      catch (IXRORIO.Exception)
      {
      }
    }

    /// <summary>
    /// The count arrives through the ref argument. On a nonzero status, Verify throws before the
    /// initial 0 could be returned.
    /// </summary>
    public uint GetPagesNum()
    {
      uint num = 0;
      Verify(GetPagesNum_(docID, ref num));
      return num;
    }

    /// <summary>
    /// Page numbers are passed through unchecked. Whether they are in range is decided natively and
    /// reported through Verify; the same holds for both bounds in SelectPageRange.
    /// </summary>
    public void SelectPage(uint pageNo)
    {
      Verify(SelectPage_(docID, pageNo));
    }

    public void SelectPageRange(uint firstPageNo, uint lastPageNo)
    {
      Verify(SelectPageRange_(docID, firstPageNo, lastPageNo));
    }

    public void RemoveSelection()
    {
      Verify(RemoveSelection_(docID));
    }

    public void Convert(string outFilePath, string templateFilePath = "")
    {
      Verify(Convert_(docID, outFilePath, templateFilePath));
    }

    /// <summary>
    /// docID is cleared before Close_ runs. So even when Close_ fails and Verify throws, a later
    /// Close or the finalizer sees 0 and does not pass the same handle again. After Close, the
    /// other methods pass docID 0 to their native calls.
    /// </summary>
    public void Close()
    {
      if (docID != 0)
      {
        uint id = docID;
        docID = 0;
        Verify(Close_(id));
      }
    }
  }

  [DllImport("PDF2Text.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "PDF2TextUnInitialize")]
  private static extern void UnInitialize_();

  /// <summary>
  /// The argument named password here is what Initialize_ receives as pin.
  /// </summary>
  public static void Initialize(string password)
  {
    Verify(Initialize_(password));
  }

  public static void Convert(string inFilePath, string outFilePath, string templateFilePath = "", string password = "")
  {
    Verify(Convert_(inFilePath, outFilePath, templateFilePath, password));
  }

  /// <summary>
  /// UnInitialize_ has no return value, so there is nothing to verify.
  /// </summary>
  public static void UnInitialize()
  {
    UnInitialize_();
  }

  /// <summary>
  /// Maps a status to an exception: 0 returns normally, and any other value is thrown as its
  /// ErrorCode. For example, 4026 becomes PDLPDFWrongPassword (4001 + 25).
  /// </summary>
  private static void Verify(uint errorCode)
  {
    if (errorCode != 0) throw new IXRORIO.Exception(errorCode);
  }
} // PDF2Text
