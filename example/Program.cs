/*
 * Takes IN.pdf, OUT.txt and optional page numbers, initializes the engine with the PDF2TEXT_PIN
 * value when that variable is set, then opens a Document, prints its page count, applies the page
 * selection and converts. The document is closed in a finally block before UnInitialize. Engine
 * errors exit with 1 and print their code, and bad arguments exit with 2.
 */
using System;

/// <summary>
/// Converts IN.pdf to OUT.txt through a PDF2Text.Document: every page, page FIRST alone, or pages
/// FIRST to LAST.
/// </summary>
public static class Program
{
  public static int Main(string[] args)
  {
    uint first = 0, last = 0;
    // FIRST and LAST stay 0 unless given, and a value that is not a uint fails TryParse and shows
    // the usage.
    if (args.Length < 2 || args.Length > 4 || (args.Length > 2 && !uint.TryParse(args[2], out first)) || (args.Length > 3 && !uint.TryParse(args[3], out last)))
    {
      Console.Error.WriteLine("usage: dotnet run --project example -- IN.pdf OUT.txt [FIRST [LAST]]");
      return 2;
    }
    try
    {
      string pin = Environment.GetEnvironmentVariable("PDF2TEXT_PIN");
      if (pin != null) PDF2Text.Initialize(pin);
      PDF2Text.Document document = new PDF2Text.Document(args[0]);
      try
      {
        Console.WriteLine("pages: " + document.GetPagesNum());
        if (args.Length == 3) document.SelectPage(first);
        if (args.Length == 4) document.SelectPageRange(first, last);
        document.Convert(args[1]);
      }
      finally
      {
        document.Close();
      }
      PDF2Text.UnInitialize();
      return 0;
    }
    catch (IXRORIO.Exception e)
    {
      Console.Error.WriteLine("error: " + e.GetErrorCode());
      return 1;
    }
  }
}
