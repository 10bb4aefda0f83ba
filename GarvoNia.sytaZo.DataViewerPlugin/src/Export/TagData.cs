/*
 * Holds one template tag's value: either a string, or a DateTime together with two format strings,
 * of which Export uses NumberFormatCSV.
 */
using System;

namespace GarvoNia.sytaZo.DataViewerPlugin.Export
{
    public class TagData
    {
        private object _value;
        private string _numberFormat;
        private string _numberFormatCSV;

        public TagData()
        {
            // An empty string keeps Value a string, so the tag is replaced with nothing.
            _value = string.Empty;
        }

        public TagData(string value)
        {
            _value = value;
        }

        /// <summary>
        /// Only this constructor sets the format strings; they stay null in the other constructors.
        /// </summary>
        public TagData(DateTime value, string numberFormat, string numberFormatCSV)
        {
            _value = value;
            _numberFormat = numberFormat;
            _numberFormatCSV = numberFormatCSV;
        }

        public object Value
        {
            get { return _value; }
        }

        public string NumberFormat
        {
            get { return _numberFormat; }
        }

        public string NumberFormatCSV
        {
            get { return _numberFormatCSV; }
        }
    }
}
