/*
 * Runs the PDF2Text wrapper end to end on tiny PDFs that each test writes into its own temporary
 * folder. WritePdf builds the objects, page tree and cross-reference table by hand. ReadPages
 * splits the output on form feeds. ErrorOf pulls the engine code out of an IXRORIO.Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

/// <summary>
/// Each use of the wrapper, through its public calls, on PDFs the tests write themselves.
/// </summary>
public class PDF2TextTests : IDisposable
{
  /// <summary>
  /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
  /// deletes it with its contents.
  /// </summary>
  private readonly string folder = Directory.CreateTempSubdirectory("pdf2text").FullName;

  public void Dispose()
  {
    Directory.Delete(folder, true);
  }

  /// <summary>
  /// Writes a minimal PDF with one line of Helvetica text a page.
  /// </summary>
  private string WritePdf(params string[] pages)
  {
    // The object number is the list index plus one. Object 2 is a placeholder for the page tree,
    // which is filled in once the kids are known.
    List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
    string kids = "";
    foreach (string text in pages)
    {
      // Each page adds two objects: the page at Count+1 and its content stream at Count+2. The
      // first page is therefore 4 with contents 5, and the second is 6 with contents 7.
      kids += (objects.Count + 1) + " 0 R ";
      objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 100] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
      // The text goes into a PDF literal string as it stands.
      string content = "BT /F1 12 Tf 20 50 Td (" + text + ") Tj ET";
      // Length counts characters, which equal bytes because the file is written as ASCII.
      objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
    }
    objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Length + " >>";
    StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
    // Entry 0 is the free-list head, so the table holds objects plus one entries.
    StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
    for (int i = 0; i < objects.Count; i++)
    {
      // The offset is taken before the object is appended, so it is the byte where that object
      // starts, padded to ten digits.
      xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
      pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
    }
    // startxref must give the offset of the xref keyword, which is everything written before it.
    int start = pdf.Length;
    pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + start + "\n%%EOF\n");
    string path = Path.Combine(folder, Guid.NewGuid() + ".pdf");
    File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
    return path;
  }

  /// <summary>
  /// The text of each page in the output file, which ends every page with a form feed.
  /// </summary>
  private static string[] ReadPages(string path)
  {
    // An empty last piece shows that every page, including the final one, ended with a form feed.
    string[] pages = File.ReadAllText(path).Split('\f');
    Assert.Equal("", pages[pages.Length - 1]);
    return Array.ConvertAll(pages[..^1], page => page.Trim());
  }

  private static IXRORIO.Exception.ErrorCode ErrorOf(Action call)
  {
    return Assert.Throws<IXRORIO.Exception>(call).GetErrorCode();
  }

  [Fact]
  public void InitializeRefusesThePin()
  {
    Assert.Equal(IXRORIO.Exception.ErrorCode.LMLInvalidPIN, ErrorOf(() => PDF2Text.Initialize("1234-5678")));
  }

  [Fact]
  public void ConvertWritesEveryPage()
  {
    string output = Path.Combine(folder, "all.txt");
    PDF2Text.Convert(WritePdf("first page", "second page"), output);
    Assert.Equal(new[] { "first page", "second page" }, ReadPages(output));
  }

  [Fact]
  public void DocumentConvertsTheSelection()
  {
    PDF2Text.Document document = new PDF2Text.Document(WritePdf("one", "two", "three", "four"));
    string output = Path.Combine(folder, "selection.txt");
    Assert.Equal(4u, document.GetPagesNum());
    document.SelectPage(3);
    document.Convert(output);
    Assert.Equal(new[] { "three" }, ReadPages(output));
    // The expected pages are one to three, so the range adds to the earlier page 3 rather than
    // replacing it.
    document.SelectPageRange(1, 2);
    document.Convert(output);
    Assert.Equal(new[] { "one", "two", "three" }, ReadPages(output));
    document.RemoveSelection();
    document.Convert(output);
    Assert.Equal(new[] { "one", "two", "three", "four" }, ReadPages(output));
    document.Close();
  }

  [Fact]
  public void CloseTwiceIsHarmlessAndLaterCallsFail()
  {
    PDF2Text.Document document = new PDF2Text.Document(WritePdf("only"));
    document.Close();
    // A second Close must not throw. After it the engine no longer knows the handle and reports
    // ItemtNotFound.
    document.Close();
    Assert.Equal(IXRORIO.Exception.ErrorCode.ItemtNotFound, ErrorOf(() => document.GetPagesNum()));
  }

  [Fact]
  public void FinalizerSwallowsAFailedClose()
  {
    // UnInitialize makes the engine forget the open handle, so the finalizer's close fails.
    new Action(() => new PDF2Text.Document(WritePdf("left open")))();
    PDF2Text.UnInitialize();
    // Collecting and waiting runs the unreachable document's finalizer. The test passes only if no
    // exception escapes it.
    GC.Collect();
    GC.WaitForPendingFinalizers();
  }

  [Fact]
  public void EngineErrorsCarryTheirCode()
  {
    string missing = Path.Combine(folder, "missing.pdf");
    // A missing file gives PDLFileOpen both through the Document constructor and through the
    // static Convert.
    Assert.Equal(IXRORIO.Exception.ErrorCode.PDLFileOpen, ErrorOf(() => new PDF2Text.Document(missing)));
    Assert.Equal(IXRORIO.Exception.ErrorCode.PDLFileOpen, ErrorOf(() => PDF2Text.Convert(missing, Path.Combine(folder, "out.txt"))));
    PDF2Text.Document document = new PDF2Text.Document(WritePdf("one", "two"));
    Assert.Equal(IXRORIO.Exception.ErrorCode.PCVOutOfRange, ErrorOf(() => document.SelectPage(3)));
    Assert.Equal(IXRORIO.Exception.ErrorCode.PCVOutOfRange, ErrorOf(() => document.SelectPageRange(2, 1)));
    document.Close();
  }
}
