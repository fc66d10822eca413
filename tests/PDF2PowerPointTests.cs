/*
 * Tests for PDF2PowerPoint that write a small text PDF with four page objects and check the output
 * and error codes. xUnit builds a new instance for each test and calls Dispose afterwards, so each
 * test gets its own temporary directory, which is then deleted with its contents. Converted output
 * is checked as text: a format tag, an optional template line, then one line per page. Failures
 * are checked by the ErrorCode carried by IXRORIO.Exception.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;
using ErrorCode = IXRORIO.Exception.ErrorCode;

public class PDF2PowerPointTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;
    private readonly string pdf;

    public PDF2PowerPointTests()
    {
        // Four page objects, one in the compact form; /Pages is the page tree, not a page.
        pdf = Path.Combine(dir, "in.pdf");
        File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Pages /Count 4 >> endobj\n"
            + "2 0 obj << /Type /Page >> endobj\n3 0 obj << /Type/Page >> endobj\n"
            + "4 0 obj << /Type /Page >> endobj\n5 0 obj << /Type /Page >> endobj\n%%EOF\n");
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Passes only if the call throws exactly IXRORIO.Exception, and returns that exception's code.
    /// </summary>
    private static ErrorCode Code(Action call)
    {
        return Assert.Throws<IXRORIO.Exception>(call).GetErrorCode();
    }

    [Fact]
    public void InitializeRefusesThePin()
    {
        Assert.Equal(ErrorCode.LMLInvalidPIN, Code(() => PDF2PowerPoint.Initialize("1234")));
        PDF2PowerPoint.UnInitialize();
    }

    [Fact]
    public void ConvertWritesEveryPageInTheFormatAsked()
    {
        string output = Path.Combine(dir, "out.odp");
        PDF2PowerPoint.Convert(pdf, output, PDF2PowerPoint.Format.ODP);
        Assert.Equal("ODP\npage 1\npage 2\npage 3\npage 4\n", File.ReadAllText(output));
    }

    [Fact]
    public void DocumentConvertsTheSelectedPagesThenAllWithATemplate()
    {
        // Non-ASCII names check that paths reach the file system as they were given.
        string output = Path.Combine(dir, "auswahl-ä.pptx"), template = Path.Combine(dir, "modèle.potx");
        var document = new PDF2PowerPoint.Document(pdf);
        Assert.Equal(4u, document.GetPagesNum());
        // The selection is pages 3 to 4 plus page 1, and the output lists them as 1, 3, 4.
        document.SelectPageRange(3, 4);
        document.SelectPage(1);
        document.Convert(output, PDF2PowerPoint.Format.PPTX);
        Assert.Equal("PPTX\npage 1\npage 3\npage 4\n", File.ReadAllText(output));
        // After the selection is cleared, all four pages come back, and the template path is
        // written as given.
        document.RemoveSelection();
        document.Convert(output, PDF2PowerPoint.Format.PPTX, template);
        Assert.Equal($"PPTX\ntemplate {template}\npage 1\npage 2\npage 3\npage 4\n", File.ReadAllText(output));
        document.Close();
    }

    [Fact]
    public void CloseTwiceIsHarmlessAndACallAfterItThrows()
    {
        var document = new PDF2PowerPoint.Document(pdf);
        document.Close();
        document.Close();
        // Calls on a closed document throw WrongParam.
        Assert.Equal(ErrorCode.WrongParam, Code(() => document.GetPagesNum()));
        // A document left open after UnInitialize: its finalizer's failing close must not end the process.
        OpenAndLeave();
        PDF2PowerPoint.UnInitialize();
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Keeping this out of line means the Document is unreachable once the method returns, so
    /// GC.Collect can finalize it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OpenAndLeave()
    {
        new PDF2PowerPoint.Document(pdf);
    }

    [Fact]
    public void ErrorsCarryTheirCodes()
    {
        string text = Path.Combine(dir, "text.pdf");
        File.WriteAllText(text, "not a PDF");
        Assert.Equal(ErrorCode.PDLFileOpen, Code(() => new PDF2PowerPoint.Document(Path.Combine(dir, "missing.pdf"))));
        Assert.Equal(ErrorCode.UnrecognizedFileType, Code(() => new PDF2PowerPoint.Document(text)));
        var document = new PDF2PowerPoint.Document(pdf);
        // Page 5 is beyond this document's four pages.
        Assert.Equal(ErrorCode.PCVOutOfRange, Code(() => document.SelectPage(5)));
        document.Close();
    }
}
