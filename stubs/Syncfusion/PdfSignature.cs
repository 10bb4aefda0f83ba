// Stand-in for Syncfusion.Pdf.Security's PdfCertificate and PdfSignature (commercial): a .pfx
// certificate and a signature PDFsharp makes with it when the document is saved.
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Signatures;

namespace Syncfusion.Pdf.Security
{
    public class PdfCertificate
    {
        /// <summary>
        /// Throws CryptographicException when the file is no certificate or the password is wrong.
        /// </summary>
        public PdfCertificate(string pfxPath, string password)
        {
            Certificate = new X509Certificate2(pfxPath, password, X509KeyStorageFlags.Exportable);
        }

        internal X509Certificate2 Certificate { get; private set; }
    }

    public class PdfSignature
    {
        private readonly PdfPage _page;
        private readonly PdfCertificate _certificate;

        /// <summary>
        /// Signs the page's document with certificate when it is saved.
        /// </summary>
        public PdfSignature(PdfPage page, PdfCertificate certificate, string signatureName)
        {
            _page = page;
            _certificate = certificate;
            page.Owner.Signature = this;
        }

        /// <summary>
        /// Where the signature shows on the page, in points.
        /// </summary>
        public RectangleF Bounds { get; set; }

        public string ContactInfo { get; set; }

        public string LocationInfo { get; set; }

        public string Reason { get; set; }

        /// <summary>
        /// PDFsharp makes approval signatures only, so this certification is not written.
        /// </summary>
        public bool Certificated { get; set; }

        internal void Apply()
        {
            DigitalSignatureOptions options = new DigitalSignatureOptions
            {
                ContactInfo = ContactInfo,
                Location = LocationInfo,
                Reason = Reason,
                Rectangle = new XRect(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height),
                PageIndex = _page.Index,
            };
            DigitalSignatureHandler.ForDocument(_page.Owner.Document, new PdfSharpDefaultSigner(_certificate.Certificate, PdfMessageDigestType.SHA256, null), options);
        }
    }
}
