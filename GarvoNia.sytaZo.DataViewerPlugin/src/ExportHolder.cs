/*
 * Groups the PDF, CSV and Excel exporters with a template path so they travel as one object; the
 * constructor fills the public fields.
 */
using GarvoNia.sytaZo.DataViewerPlugin.Export;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    public class ExportHolder
    {
        public ExportPDF _pdf;
        public ExportCSV _csv;
        public ExportXLS _xls;
        public string _path;

        public ExportHolder(ExportPDF exportpdf, ExportCSV exportcsv, ExportXLS exportxls, string templatePath)
        {
            _pdf = exportpdf;
            _csv = exportcsv;
            _xls = exportxls;
            _path = templatePath;
        }
    }
}
