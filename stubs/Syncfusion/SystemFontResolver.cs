// Part of the Syncfusion stand-in: PDFsharp finds no fonts by itself outside Windows, so the cells are
// drawn in the first of a few common sans-serif TrueType fonts found on the machine.
using System;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace Syncfusion.ExcelToPdfConverter
{
    internal sealed class SystemFontResolver : IFontResolver
    {
        private static readonly string WindowsFonts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts");

        private static readonly string[][] Candidates =
        {
            new[] { Path.Combine(WindowsFonts, "arial.ttf"), "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" },
            new[] { Path.Combine(WindowsFonts, "arialbd.ttf"), "/usr/share/fonts/truetype/liberation/LiberationSans-Bold.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf" },
        };

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(bold ? "1" : "0");
        }

        public byte[] GetFont(string faceName)
        {
            string[] files = Candidates[int.Parse(faceName)];
            string found = files.FirstOrDefault(File.Exists);
            if (found == null)
                throw new FileNotFoundException("No font to draw the PDF with: install one of " + string.Join(", ", files));
            return File.ReadAllBytes(found);
        }
    }
}
