/*
 * Builds a PDF from an Excel template with Syncfusion's Excel-to-PDF converter, attaches an Excel
 * file and a CSV file, optionally signs it with a certificate, then saves it and offers to open
 * it. Export is the entry point, and the caller sets the template, attachment and destination
 * paths beforehand. For signing, the caller also sets Settings and Signed. Settings seeds the key
 * path, reason, location and contact from application settings, and the settings dialog shown
 * during Export then overwrites them. Errors are reported in message boxes, not thrown to the
 * caller.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Syncfusion.ExcelToPdfConverter;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Security;
using System.Security.Cryptography.X509Certificates;

using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Common.Util;

namespace GarvoNia.sytaZo.DataViewerPlugin.Export
{
    /// <summary>
    /// Signed export keeps asking the user for signature settings after each failure, and saves
    /// nothing if the user cancels.
    /// </summary>
    public class ExportPDF : ExportBase
    {
        #region Fields

        /// <summary>
        /// When true, Export runs the signing dialog loop and saves only if it ends signed; when
        /// false the PDF is saved unsigned.
        /// </summary>
        protected bool _bSigned;
        protected Image _chart;

        /// <summary>
        /// Path of the certificate file: the error checks test it with File.Exists and load it with
        /// X509Certificate2. An empty string is reported as no file selected.
        /// </summary>
        protected string _PDFKey;
        protected string _PDFReason;
        protected string _PDFLocation;
        protected string _PDFContact;


        /// <summary>
        /// Each of the three paths must be set before Export; the two attachment files are read
        /// into the PDF and the template is the conversion source.
        /// </summary>
        protected string _csvAttachmentPath;
        protected string _excelAttachmentPath;
        protected string _excelTemplatePath;
        
        /// <summary>
        /// Also passed to every PDFSettingsDialog that Export creates.
        /// </summary>
        protected System.Configuration.ApplicationSettingsBase _settings;
        #endregion

        #region Properties
        public bool Signed
        {
            get { return _bSigned; }
            set { _bSigned = value; }
        }
        public Image ChartImage
        {
            get { return _chart; }
            set { _chart = value; }
        }

        public string CSVAttachmentPath
        {
            get { return _csvAttachmentPath; }
            set { _csvAttachmentPath = value; }
        }
        public string ExcelAttachmentPath
        {
            get { return _excelAttachmentPath; }
            set { _excelAttachmentPath = value; }
        }
        public string ExcelTemplatePath
        {
            get { return _excelTemplatePath; }
            set { _excelTemplatePath = value; }
        }

        public    System.Configuration.ApplicationSettingsBase Settings
        {
            get {return _settings; } 
            set 
            {
                // The settings object is stored first so later dialogs receive it, then the four
                // signature fields are read from it by name and cast to string.
                _settings = value;
                _PDFKey = (string)_settings.PropertyValues["PDFKey"].PropertyValue;
                _PDFReason = (string)_settings.PropertyValues["PDFReason"].PropertyValue;
                _PDFLocation = (string)_settings.PropertyValues["PDFLocation"].PropertyValue;
                _PDFContact = (string)_settings.PropertyValues["PDFContact"].PropertyValue;
                
            }
        }
        #endregion

        #region Con/Destructors
        public ExportPDF(int runNumber, ChassissytaZo chassis, DownloadChassisRunsForm.GraphModule leftModule, DownloadChassisRunsForm.GraphModule rightModule, 
            DownloadChassisRunsForm.GraphModule baroModule, Unit leftUnit, Unit rightUnit, Unit baroUnit, bool leftChecked, bool rightChecked, bool baroChecked,
            GarvoNia.Common.Util.DataTimeFormat dataTimeFormat, DateTime startgraph, DownloadChassisRunsForm parentform, Rectangle? parentSize)
             : base(runNumber, chassis, leftModule, rightModule, baroModule, leftUnit, rightUnit, baroUnit, leftChecked, rightChecked, baroChecked, dataTimeFormat, startgraph, parentform, parentSize)
        {
        }
        #endregion

        #region Methods


        public override void Export()
        {
            try
            {

            try
            {
                // An unreadable template throws here, and the inner catch-all handler reports it
                // as a PDF creation error.
                ExcelToPdfConverter converter = new ExcelToPdfConverter(this.ExcelTemplatePath);
                Syncfusion.Pdf.PdfDocument pdfDoc = new Syncfusion.Pdf.PdfDocument();
                ExcelToPdfConverterSettings settings = new ExcelToPdfConverterSettings();
                settings.DisplayGridLines = Syncfusion.ExcelToPdfConverter.GridLinesDisplayStyle.Visible;
                // Each worksheet is scaled onto a single PDF page, with grid lines drawn.
                settings.LayoutOptions = Syncfusion.ExcelToPdfConverter.LayoutOptions.FitSheetOnOnePage;
                pdfDoc = converter.Convert(settings);

                // The attachment is read from ExcelAttachmentPath, and its description is set to a
                // single space.
                Syncfusion.Pdf.Interactive.PdfAttachment attachment = new Syncfusion.Pdf.Interactive.PdfAttachment(this.ExcelAttachmentPath); //Attachment for Excel

                attachment.Description = " ";

                pdfDoc.Attachments.Add(attachment);

                Syncfusion.Pdf.Interactive.PdfAttachment csvattachment = new Syncfusion.Pdf.Interactive.PdfAttachment(this.CSVAttachmentPath); //Attachment for CSV

                csvattachment.Description = " ";

                pdfDoc.Attachments.Add(csvattachment);

                // Gates the save at the end: an unsigned export sets it in the else branch, and a
                // signed export sets it only after a signature is built.
                bool signed = false;

                if (this._bSigned)
                {
                    bool ok = false;
                    PDFSettingsDialog dialog = new PDFSettingsDialog(_settings, _parentSize);
                    // Any dialog result other than false counts as acceptance.
                    if (dialog.ShowDialog() != false)
                    {
                        ok = true;
                    }

                    if (ok)
                    {
                        // Values entered in the dialog replace those loaded from Settings.
                        _PDFKey = dialog.PDFKey;
                        _PDFReason = dialog.PDFReason;
                        _PDFLocation = dialog.PDFLocation;
                        _PDFContact = dialog.PDFContact;


                        // Getting pages
                        PdfPage page = pdfDoc.Pages[0];

                        // Collects the error text shown before the retry dialog.
                        string message = "";
                        // Starts as OK so the loop runs at least once.
                        DialogResult result = DialogResult.OK;
                        // Kept in locals so a retry dialog can replace them between attempts.
                        string pdfpassword = dialog.PDFPassword;
                        string tspassword = dialog.TimeServerPassword;

                        // Repeats until a signature is built or the user cancels the retry dialog.
                        while (!signed && result == DialogResult.OK)
                        {
                            // Stays false unless the inner catch runs, in which case the file
                            // diagnosis below is skipped.
                            bool validcert = false;
                            try
                            {
                                result = DialogResult.OK;


                                // Load digital signature certificate
                                PdfCertificate pdfCert = new PdfCertificate(_PDFKey, pdfpassword);

                                // Create new digital signature for the page
                                PdfSignature signature = new PdfSignature(page, pdfCert, "Signature");

                                // Set signature size.
                                signature.Bounds = new RectangleF(new PointF(5, 5), new SizeF(5, 5));

                                // Set information by digital signature.
                                signature.ContactInfo = _PDFContact;
                                // Reason, location and contact come from the most recent dialog,
                                // and the signature is marked as certifying the document.
                                signature.LocationInfo = _PDFLocation;
                                signature.Reason = _PDFReason;
                                signature.Certificated = true;

                                try
                                {
                                    // Reaching this line means the certificate loaded and the
                                    // signature was created, so the attempt counts as signed and
                                    // the loop ends.
                                    signed = true;
                                }
                                catch (Exception)
                                {
                                    message = "Invalid Timeserver settings or username/password.  Please check the settings again:";
                                    validcert = true;
                                    throw;
                                }

                            }
                            catch (Exception) //Catching PDFSignature exceptions
                            {
                                // Set once a specific message is chosen, so later checks do not
                                // overwrite it.
                                bool validfile = false;
                                if (!validcert)
                                {
                                    try
                                    {
                                        // The checks run in order: empty path, then missing file,
                                        // then loading the file with the password.
                                        if (_PDFKey == "")
                                        {
                                            message = "Digital Signature File not selected.  Please browse and select a Digital Signature File.";
                                            validfile = true;
                                        }
                                        else if (!File.Exists(_PDFKey))
                                        {
                                            message = "The Digital Signature File doesn't exist.  Please check that the file path is correct.";
                                            validfile = true;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Any exception from the path checks is reported as a
                                        // malformed path.
                                        message = "The Digital Signature File path in invalid.  Please check that the file path is correct.";
                                        validfile = true;
                                    }

                                    if (!validfile)
                                    {
                                        try
                                        {
                                            // Loaded only to diagnose the failure, not used for
                                            // signing.
                                            X509Certificate2 x509 = new X509Certificate2(_PDFKey, pdfpassword);

                                        }

                                        catch (System.Security.Cryptography.CryptographicException exc)
                                        {
                                            // The exception text is searched for "password" to
                                            // tell a wrong password apart from a bad file.
                                            if (exc.Message.ToLower().Contains("password"))
                                            {
                                                message = "Invalid password for this Digital Signature File";
                                            }
                                            else
                                            {
                                                message = "Invalid Digital Signature File.  Please select a valid Digital Signature File.";
                                            }
                                            validfile = true;
                                        }
                                        catch (Exception)
                                        {
                                            message = "Invalid Digital Signature File.  Please select a valid Digital Signature File.";
                                            validfile = true;
                                        }

                                        if (!validfile)
                                        {
                                            // The file loads with this password, so the failure is
                                            // reported as bad username/password settings.
                                            message = "Invalid username/password for PDF signature. Please check the settings again:";
                                        }
                                    }
                                }
                                // show error message
                                PDFSettingsDialog redo = new PDFSettingsDialog(_settings, _parentSize);
                                // The retry dialog is created before the error box is shown, and
                                // it is displayed after the box is closed.
                                CrystalMessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);

                                // Accepting replaces the key path, reason, location, contact and
                                // both passwords, and the loop tries again. Declining sets Cancel,
                                // which ends the loop with nothing saved.
                                if (redo.ShowDialog() != false)
                                {
                                    result = DialogResult.OK;
                                    _PDFKey = redo.PDFKey;
                                    _PDFReason = redo.PDFReason;
                                    _PDFLocation = redo.PDFLocation;
                                    _PDFContact = redo.PDFContact;
                                    pdfpassword = redo.PDFPassword;
                                    tspassword = redo.TimeServerPassword;

                                }
                                else
                                {
                                    result = DialogResult.Cancel;
                                }
                            }

                        }
                        if (!signed && result == DialogResult.OK)
                        {
                            CrystalMessageBox.Show("Export failed.  Either the pfx or password was invalid.  Please check your settings and try again", "Error Exporting Signed PDF", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
                        }
                    }
                }
                else
                {
                    signed = true;
                }
                if (signed)
                {
                    
                    // Makes viewers open the file with the attachments panel showing, so the Excel
                    // and CSV files are visible.
                    pdfDoc.ViewerPreferences.PageMode = PdfPageMode.UseAttachments;

                    // DestinationFullPath is read from the base exporter; an existing file there
                    // is written over by the save.
                    pdfDoc.Save(this.DestinationFullPath);

                    // The export dialog is hidden before the view prompt appears.
                    _parentform.HideExportDialogHelper();

                    if (CrystalMessageBox.Show("Do you want to view the PDF file?", "File has been created", MessageBoxButtons.YesNo, MessageBoxIcon.None, _parentSize)== DialogResult.Yes)
                    {
                        try
                        {
                            // The PDF opens in the shell's default application, and a failure is
                            // only written to the console.
                            System.Diagnostics.Process.Start(this.DestinationFullPath);
                        }
                        catch (Exception e)
                        {
                            System.Console.WriteLine(e.ToString());
                        }
                    }
                }
            }
            catch (System.Net.WebException)
            {
                CrystalMessageBox.Show("Error talking to the TimeStamp Server.  PDF not created.", "Error Creating PDF", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
            }
            catch (Exception)
            {
                CrystalMessageBox.Show("Error creating PDF.  PDF not created.", "Error Creating PDF", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
            }

            }//try
            catch (Exception )
            {
                // Reached only by exceptions thrown inside the inner handlers, because the inner
                // catch-all handles everything else.
                CrystalMessageBox.Show("Error exporting to PDF.  Please check your template to make sure it is valid", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
            }

      }
#endregion


    }
}
