// Stand-in for Syncfusion.Pdf.Interactive.PdfAttachment (commercial): a file to embed in a PDF.
namespace Syncfusion.Pdf.Interactive
{
    public class PdfAttachment
    {
        public PdfAttachment(string fileName)
        {
            FileName = fileName;
        }

        internal string FileName { get; private set; }

        /// <summary>
        /// PDFsharp embeds files without a description, so this text is not written.
        /// </summary>
        public string Description { get; set; }
    }
}
