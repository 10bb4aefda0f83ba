// Stand-in for Syncfusion.Pdf's PdfDocument, PdfPage and viewer preferences (commercial): a PDFsharp
// document whose attachments are embedded files and which is signed as it is saved.
using System.Collections.Generic;
using System.IO;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Security;

namespace Syncfusion.Pdf
{
    /// <summary>
    /// Wraps a PDFsharp document. Pages, attachments and viewer preferences are new wrappers on
    /// each read and act on it directly, and a signature set on the document is applied just before
    /// it is saved.
    /// </summary>
    public enum PdfPageMode
    {
        UseAttachments,
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Document;

        /// <summary>
        /// The signature made on one of the pages, applied by Save.
        /// </summary>
        internal PdfSignature Signature;

        public PdfDocument()
            : this(new PdfSharp.Pdf.PdfDocument())
        {
        }

        internal PdfDocument(PdfSharp.Pdf.PdfDocument document)
        {
            Document = document;
        }

        public PdfAttachmentCollection Attachments
        {
            get { return new PdfAttachmentCollection(Document); }
        }

        public PdfPageCollection Pages
        {
            get { return new PdfPageCollection(this); }
        }

        public PdfViewerPreferences ViewerPreferences
        {
            get { return new PdfViewerPreferences(Document); }
        }

        public void Save(string fileName)
        {
            if (Signature != null)
                Signature.Apply();
            Document.Save(fileName);
        }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Owner;
        internal readonly int Index;

        internal PdfPage(PdfDocument owner, int index)
        {
            Owner = owner;
            Index = index;
        }
    }

    public class PdfPageCollection
    {
        private readonly PdfDocument _owner;

        internal PdfPageCollection(PdfDocument owner)
        {
            _owner = owner;
        }

        public PdfPage this[int index]
        {
            get
            {
                if (index < 0 || index >= _owner.Document.PageCount)
                    throw new System.ArgumentOutOfRangeException("index");
                return new PdfPage(_owner, index);
            }
        }
    }

    public class PdfAttachmentCollection
    {
        private readonly PdfSharp.Pdf.PdfDocument _document;

        internal PdfAttachmentCollection(PdfSharp.Pdf.PdfDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Embeds the file as it is now, under its file name.
        /// </summary>
        public void Add(PdfAttachment attachment)
        {
            _document.AddEmbeddedFile(Path.GetFileName(attachment.FileName), new MemoryStream(File.ReadAllBytes(attachment.FileName)));
        }
    }

    public class PdfViewerPreferences
    {
        private readonly PdfSharp.Pdf.PdfDocument _document;

        internal PdfViewerPreferences(PdfSharp.Pdf.PdfDocument document)
        {
            _document = document;
        }

        public PdfPageMode PageMode
        {
            // Unlike Syncfusion's property, the mode cannot be read back in this stub.
            set { _document.PageMode = (PdfSharp.Pdf.PdfPageMode)System.Enum.Parse(typeof(PdfSharp.Pdf.PdfPageMode), value.ToString()); }
        }
    }
}
