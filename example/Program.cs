// Converts a PDF, or some of its pages, to PPTX, or to ODP when the output ends in .odp.
using System;

if (args.Length != 2 && args.Length != 4)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <input.pdf> <output.pptx|output.odp> [firstPage lastPage]");
    return 1;
}

try
{
    var document = new PDF2PowerPoint.Document(args[0]);
    Console.WriteLine($"{args[0]}: {document.GetPagesNum()} pages");
    if (args.Length == 4)
    {
        document.SelectPageRange(uint.Parse(args[2]), uint.Parse(args[3]));
    }
    bool odp = args[1].EndsWith(".odp", StringComparison.OrdinalIgnoreCase);
    document.Convert(args[1], odp ? PDF2PowerPoint.Format.ODP : PDF2PowerPoint.Format.PPTX);
    document.Close();
    Console.WriteLine($"Written to {args[1]}");
    return 0;
}
catch (IXRORIO.Exception e)
{
    Console.Error.WriteLine(e.GetErrorCode());
    return 1;
}
