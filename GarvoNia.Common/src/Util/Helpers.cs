/*
 * Static utilities for WinForms code: a debug-only breakpoint, culture-aware date and number
 * formatting, reading the link time from the calling assembly's PE header, and shortening a path
 * to fit a control. It also has Unix-time conversions, a keypress filter for numeric text boxes,
 * quote and percent escaping for SQL text, precision from a resolution, stream copying, a running
 * min/max tracker, and mapping a drive-letter path to its network form. The only state the helpers
 * share is the two epoch constants used by the date helpers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

namespace GarvoNia.Common.Util
{
    public class Helpers
    {
        #region Build Options Helpers

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are left out when the calling code
        /// is compiled without the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Break()
        {
            System.Diagnostics.Debugger.Break();
        }

        #endregion Build Options Helpers

        #region String formatting helpers

        /// <summary>
        /// Splits the current culture's short date pattern on its date separator and doubles each
        /// lone M or d, so day and month always have two digits. Example: M/d/yyyy becomes
        /// MM/dd/yyyy; parts such as yyyy are kept as they are.
        /// </summary>
        static public string LeadingZeroShortDateFormat()
        {
            string szDateTimeFormatReq = string.Empty;

            string[] formatParts = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Split(new string[] { System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator }, StringSplitOptions.None);
            for (int i = 0; i < formatParts.Length; ++i)
            {
                if (formatParts[i].Length == 1)
                {
                    if (formatParts[i] == "M" || formatParts[i] == "d")
                    {
                        formatParts[i] = formatParts[i] + formatParts[i];
                    }
                }

                if (szDateTimeFormatReq.Length > 0)
                {
                    szDateTimeFormatReq += System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                }
                szDateTimeFormatReq += formatParts[i];
            }

            return szDateTimeFormatReq;
        }

        /// <summary>
        /// Reads the first 2048 bytes of the calling assembly's file. Per the PE format, offset 60
        /// holds the offset of the PE header, and the COFF timestamp (seconds since 1970 UTC) sits
        /// 8 bytes past it, after the 4-byte signature, the machine field and the section count.
        /// BitConverter throws if that header offset points beyond the bytes read.
        /// </summary>
        static public DateTime RetrieveLinkerTimestamp()
        {
            string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            System.IO.Stream s = null;

            try
            {
                s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }

            int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            // Turns the UTC value into local clock time by adding the offset that applies at that
            // moment.
            dt = dt.Add(TimeZone.CurrentTimeZone.GetUtcOffset(dt));
            return dt;
        }

        /// <summary>
        /// The number of decimal places is nSigFigs less one for each power 10^0 through
        /// 10^(nSigFigs-1) that the value reaches, capped at nMaxDecPlaces. Example: 12.3456 with 4
        /// significant figures reaches 1 and 10, so it gets 2 places and gives 12.35. A negative
        /// value reaches no power, so it keeps nSigFigs places.
        /// </summary>
        static public string FormatSigFigs(double dInVal, int nSigFigs, int nMaxDecPlaces, bool bStripZeros, bool bDisplayErr2, out bool bErr2)
        {
            bErr2 = false;
            string szResult;

            // Compute the appropriate maximum decimal places
            int nDecPlaces = nSigFigs;
            for (int i = 0; i < nSigFigs; ++i)
            {
                if (dInVal >= Math.Pow(10.0, i))
                {
                    --nDecPlaces;
                }
            }
            nDecPlaces = Math.Min(nMaxDecPlaces, nDecPlaces);

            // Create the format string
            string szFormat = string.Format("f{0}", nDecPlaces);

            // Convert the value
            szResult = dInVal.ToString(szFormat);

            // Remove trailing zeros and decimal separator if required
            if (true == bStripZeros)
            {
                string szDecimalSeperator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                // Zeros are trimmed only when a separator is present, so integers such as 100 keep
                // their zeros. Example: 12.500 becomes 12.5, and 3.00 becomes 3.
                if (-1 != szResult.IndexOf(szDecimalSeperator))
                {
                    while (szResult.Length > 1 && szResult.EndsWith("0"))
                    {
                        szResult = szResult.Substring(0, szResult.Length - 1);
                    }
                    if (szResult.EndsWith(szDecimalSeperator))
                    {
                        szResult = szResult.Substring(0, szResult.Length - szDecimalSeperator.Length);
                    }
                }
            }

            // Check for the Err2 condition
            double dResult = Convert.ToDouble(szResult);
            if (nSigFigs > 1 && dResult >= Math.Pow(10.0, nSigFigs))
            {
                bErr2 = true;
            }

            // If Err2 was found and that is OK to display, change the result string
            if (true == bErr2 && true == bDisplayErr2)
            {
                szResult = "Err 2";
            }

            return szResult;
        }

        #endregion String formatting helpers

        #region Path string helpers

        private static readonly string EllipsisChars = @"...";
        /// <summary>
        /// Returns the text unchanged if it fits the control's width. Otherwise it keeps a leading
        /// part of the directory, then the ellipsis, then the file name, trying prefix lengths by
        /// halving steps. Example: a 20-character directory first tries 10; if that fits it tries
        /// 15, and if 15 does not fit it tries 13. Any exception returns the text unchanged.
        /// </summary>
        static public string CompactPath(string text, Control ctrl)
        {
            string sCompactPath = text;

            try
            {
                using (Graphics grfx = ctrl.CreateGraphics())
                {
                    // Take the width of the control, see how much size the path
                    // requires and keep cutting off characters until it is short enough.

                    // Make a copy of the whole string
                    Size textSize = TextRenderer.MeasureText(grfx, text, ctrl.Font);
                    string root = Path.GetPathRoot(text);
                    string fileDirectory = Path.GetDirectoryName(text).Substring(root.Length);
                    string fileName = Path.GetFileName(text);

                    int leftCount = 0;
                    int rightCount = fileDirectory.Length;
                    string lastCompactPath = "";

                    if (textSize.Width <= ctrl.Width)
                    {
                        lastCompactPath = text;
                    }
                    else
                    {
                        while (rightCount > 1)
                        {
                            rightCount -= rightCount / 2;
                            int firstHalf = leftCount + rightCount;
                            int tempLen = fileDirectory.Length;
                            string newPath = fileDirectory.Substring(0, firstHalf) + EllipsisChars + fileDirectory.Substring(tempLen);
                            newPath = Path.Combine(Path.Combine(root, newPath), fileName);
                            textSize = TextRenderer.MeasureText(grfx, newPath, ctrl.Font);
                            if (textSize.Width <= ctrl.Width)
                            {
                                leftCount += rightCount;
                                lastCompactPath = newPath;
                            }
                        }

                        // If left count is zero, handle the special case where the path is too big to fit in the window
                        if (0 == leftCount)
                        {
                            if (0 == root.Length && 0 == fileDirectory.Length)
                            {
                                return fileName;
                            }
                            else
                            {
                                lastCompactPath = Path.Combine(Path.Combine(root, EllipsisChars), fileName);
                                textSize = TextRenderer.MeasureText(grfx, lastCompactPath, ctrl.Font);
                                if (textSize.Width > ctrl.Width)
                                {
                                    lastCompactPath = Path.Combine(EllipsisChars, fileName);
                                }
                            }
                        }
                    }

                    sCompactPath = lastCompactPath;
                }
            }
            catch (Exception) { }
            return sCompactPath;
        }

        #endregion Path string helpers

        #region Date/Time Helpers

        /// <summary>
        /// The Unix epoch with Kind Utc; DT19700101 below is the same clock time with Kind
        /// Unspecified.
        /// </summary>
        static private DateTime DT19700101_UTC = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static private DateTime DT19700101 = new DateTime(1970, 1, 1);
        /// <summary>
        /// The epoch is shifted to local clock time before the seconds are added, so the offset
        /// used is the one in effect at the epoch, not at the resulting date.
        /// </summary>
        static public DateTime FromLocalToLocal(int unixTime)
        {
            return Helpers.DT19700101_UTC.ToLocalTime() + (new TimeSpan(0, 0, unixTime));
        }

        /// <summary>
        /// Computed as in FromLocalToLocal, then converted to UTC using the offset that applies at
        /// the resulting local time.
        /// </summary>
        static public DateTime FromLocalToUTC(int unixTime)
        {
            return (Helpers.DT19700101_UTC.ToLocalTime() + (new TimeSpan(0, 0, unixTime))).ToUniversalTime();
        }

        /// <summary>
        /// Adds the seconds to the UTC epoch first, so the local conversion uses the offset at the
        /// resulting instant.
        /// </summary>
        static public DateTime FromUTCToLocal(int unixTime)
        {
            return (Helpers.DT19700101_UTC + (new TimeSpan(0, 0, unixTime))).ToLocalTime();
        }

        static public DateTime FromUTCToUTC(int unixTime)
        {
            return Helpers.DT19700101_UTC + (new TimeSpan(0, 0, unixTime));
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so a local input is treated as if its clock reading
        /// were UTC; fractional seconds are dropped by the int cast. ToUnixTimeUTC computes exactly
        /// the same thing.
        /// </summary>
        static public int ToUnixTimeLocal(DateTime dateTime)
        {
            return (int)(dateTime - Helpers.DT19700101_UTC).TotalSeconds;
        }

        static public int ToUnixTimeUTC(DateTime dateTime)
        {
            return (int)(dateTime - Helpers.DT19700101_UTC).TotalSeconds;
        }

        /// <summary>
        /// The result has Kind Unspecified; negative values give times before 1970.
        /// </summary>
        static public DateTime ToDateTime(int unixTime)
        {
            return Helpers.DT19700101 + (new TimeSpan(0, 0, unixTime));
        }

        #endregion Date/Time Helpers

        #region KeyPress Helpers

        /// <summary>
        /// Meant for a KeyPress handler: setting Handled rejects the key. Digits and backspace
        /// always pass. Group separator, decimal separator and negative sign pass depending on the
        /// flags. Every other character, including control keys other than backspace, is rejected.
        /// Only the single key is checked, not its position or how often it appears.
        /// </summary>
        static public void CheckForNumeric(KeyPressEventArgs e, bool bAllowNegative, bool bAllowSeparater, bool bIntegerOnly)
        {
            NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;

            string decimalSep = numberFormat.NumberDecimalSeparator;
            string groupSep = numberFormat.NumberGroupSeparator;
            string negativeSign = numberFormat.NegativeSign;

            string keyInput = e.KeyChar.ToString();

            if (Char.IsDigit(e.KeyChar))
            {
                // Digits are OK
            }
            else if (keyInput.Equals(groupSep))
            {
                // Group Separater (comma in US)
                if (!bAllowSeparater)
                {
                    e.Handled = true;
                }
            }
            else if (keyInput.Equals(decimalSep))
            {
                // Decimal separater (period in US)
                if (bIntegerOnly)
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyChar == '\b')
            {
                // Backspace can always be used
            }
            else if (keyInput.Equals(negativeSign))
            {
                // Negative sign (minus in US)
                if (!bAllowNegative)
                {
                    e.Handled = true;
                }
            }
            else
            {
                // Discard the keyInput from any other keyInput
                e.Handled = true;
            }
        }

        #endregion KeyPress Helpers

        #region Other Static Helper Functions

        /// <summary>
        /// Doubles single quotes for SQL string literals and wraps percent signs in brackets so
        /// LIKE patterns match them literally.
        /// </summary>
        static public string SQLFixup(string TextIn)
        {
            string TextOut = TextIn.Replace("'", "''");
            TextOut = TextOut.Replace("%", "[%]");
            return TextOut;
        }

        /// <summary>
        /// The first loop sets value to 10^-iStartingPrecision. The second multiplies it by 10,
        /// dropping one place each time, while the resolution is larger. Example: resolution 0.05,
        /// start 4: value goes 0.0001, 0.001, 0.01, 0.1, giving 1, then 0.05 &lt; 0.1 raises it to
        /// 2. A start of 0 with resolution 0.5 returns 1.
        /// </summary>
        static public int CalculatePrecision(double dResolution, int iStartingPrecision)
        {
            double value = 1.0;
            int new_precision = iStartingPrecision;
            int digits = 0;

            while (iStartingPrecision > 0)
            {
                ++digits;
                --iStartingPrecision;
                value /= 10;
                value = Math.Round(value, digits);
            }

            // No fewer than zero decimal places: a resolution above 1 gives 0.
            while ((dResolution > value) && (value != 0.0) && (new_precision > 0))
            {
                --new_precision;
                value *= 10;
                value = Math.Round(value, new_precision);
            }

            if (dResolution < value)
            {
                ++new_precision;
            }

            return new_precision;
        }

        /// <summary>
        /// Copies from the input's current position in 8 KB chunks until Read returns 0; neither
        /// stream is flushed, rewound or closed.
        /// </summary>
        static public void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[8 * 1024];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }

        #endregion Other Static Helper Functions

        /// <summary>
        /// Min starts above Max, so until a finite value arrives Min and Max hold their sentinels.
        /// Reset uses the float range limits as sentinels instead of the double ones.
        /// </summary>
        public class MinMaxPoint
        {
            public double Min { get { return _Min; } }
            public double Max { get { return _Max; } }

            private double _Min = double.MaxValue;
            private double _Max = double.MinValue;

            public void Reset()
            {
                _Min = float.MaxValue;
                _Max = float.MinValue;
            }

            public void Update(double value)
            {
                Update(value, value);
            }

            public void Update(MinMaxPoint minmax)
            {
                // Merging an empty tracker changes nothing: its sentinels are finite, and Math.Min
                // or Math.Max against them keeps the current bound.
                Update(minmax._Min, minmax._Max);
            }

            /// <summary>
            /// NaN and infinite bounds are skipped, each bound on its own, so a pair with one
            /// infinite side still updates the other side.
            /// </summary>
            public void Update(double minValue, double maxValue)
            {
                if ((false == double.IsNaN(minValue)) &&
                    (false == double.IsNegativeInfinity(minValue)) &&
                    (false == double.IsPositiveInfinity(minValue)))
                {
                    _Min = Math.Min(_Min, minValue);
                }

                if ((false == double.IsNaN(maxValue)) &&
                    (false == double.IsNegativeInfinity(maxValue)) &&
                    (false == double.IsPositiveInfinity(maxValue)))
                {
                    _Max = Math.Max(_Max, maxValue);
                }
            }
        }

        public static class Pathing
        {
            /// <summary>
            /// Win32 call that returns 0 on success and writes the remote name for a local device
            /// name such as a drive letter with its colon.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
            public static extern int WNetGetConnection(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string localName, 
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] System.Text.StringBuilder remoteName, 
                ref int length);

            /// <summary>
            /// Only paths longer than two characters that start with a letter and a colon are
            /// looked up. On success, the remote name is combined with the full path minus its
            /// root; for example Z:\data\a.txt becomes the mapped remote name followed by
            /// data\a.txt. Any other path, or a failed lookup, is returned unchanged.
            /// </summary>
            public static string GetUNCPath(string originalPath)
            {
                // A 512-character buffer, whose capacity is passed as the length in and out.
                StringBuilder UNCPath = new StringBuilder(512);
                int size = UNCPath.Capacity;
                if (originalPath.Length > 2 && originalPath[1] == ':')
                {
                    char c = originalPath[0];
                    if ((c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z'))
                    {
                        int error = WNetGetConnection(originalPath.Substring(0, 2),
                            UNCPath, ref size);

                        if (error == 0)
                        {
                            DirectoryInfo dir = new DirectoryInfo(originalPath);
                            string path = Path.GetFullPath(originalPath)
                                .Substring(Path.GetPathRoot(originalPath).Length);
                            return Path.Combine(UNCPath.ToString().TrimEnd(), path);
                        }
                    }
                }
                return originalPath;
            }
        }
 
    }
}
