/*
 * Loads an Intel HEX image, from a plain text file or from the first .hex entry of a zip archive,
 * into one byte array covering a contiguous address range. Read parses each line with
 * ParseHEXRecord, applies the base set by extended address records, and places data at its
 * absolute address minus _baseAddress. Gaps and newly grown space are filled with 0xFF, and the
 * array is trimmed at the end-of-file record. The static detection methods and ExtractHexFile
 * share OpenFirstHEXEntry and IsHEXTextStream. After Read, GetBytes queries by address while
 * GetString and IndexOf work on array offsets.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;

namespace GarvoNia.Common.Util
{
    public class HEXFileReader
    {
        /// <summary>
        /// Initial buffer size and the padding added each time the buffer grows.
        /// </summary>
        const int kAllocBlockSize = 0x10000; //64k
        private byte[] _bytes = new byte[0];
        /// <summary>
        /// Set only from a start linear address record; _baseAddress is the absolute address of
        /// _bytes[0], _segmentAddress is added to each record's 16-bit address, and _currentAddress
        /// is the absolute address of the next expected byte.
        /// </summary>
        private int _startAddress = 0;
        private int _baseAddress = 0; //address of first address
        private int _segmentAddress = 0;
        private int _currentAddress = 0;
        /// <summary>
        /// Sum of data bytes copied; Read resets neither this nor _startAddress, so a second Read
        /// on the same instance adds to the total.
        /// </summary>
        private int _loadedBytes = 0;

        public HEXFileReader()
        {
        }

        /// <summary>
        /// Values match the Intel HEX record type codes 00 to 05; Invalid marks a line that failed
        /// to parse. Higher codes are cast through unchanged and ignored by Read.
        /// </summary>
        private enum RecordType : int
        {
            Invalid = -1,
            DATA = 0,
            EOFR = 1,
            ESAR = 2,
            SSAR = 3,
            ELAR = 4,
            SLAR = 5,
        }

        /// <summary>
        /// address stays 0xFFFF, type Invalid and data null until ParseHEXRecord accepts a line.
        /// </summary>
        private class IntelHEXRecord
        {
            public byte[] data;
            public RecordType type = RecordType.Invalid;
            public ushort address = 0xFFFF;
            public IntelHEXRecord()
            {
            }
        }

        /// <summary>
        /// Returns an in-memory copy, positioned at 0, of the first entry that is a file, can be
        /// decompressed and whose name ends in .hex (case-sensitive), with decompressedSize set to
        /// that entry's stated size. Every exception is swallowed, so a missing entry or a file
        /// that is not a zip gives null and size 0.
        /// </summary>
        private static Stream OpenFirstHEXEntry(string strFileName, out long decompressedSize)
        {
            decompressedSize = 0;
            Stream hexStream = null;
            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(strFileName);

                for (int i = 0; i < zipFile.Count; i++)
			    {
                    ZipEntry theEntry = zipFile[i];

                    if (theEntry.IsFile && (theEntry.CanDecompress) && (theEntry.Name.EndsWith(".hex")))
                    {
                        decompressedSize = theEntry.Size;
                        // The entry is copied out, so the zip file can be closed below.
                        hexStream = new MemoryStream();
                        zipFile.GetInputStream(i).CopyTo(hexStream);
                        hexStream.Position = 0;
                        break;
                    }
			    }
            }
            catch (Exception) { }
            finally
            {
                if (zipFile != null)
                    zipFile.Close();
            }

            return hexStream;
        }

        /// <summary>
        /// The first whitespace-delimited token is parsed as a record. It must be followed by
        /// whitespace, because reading past the end gives -1 and Convert.ToChar throws, which
        /// yields false. The position is restored only for seekable streams and only when no
        /// exception occurred.
        /// </summary>
        private static bool IsHEXTextStream(Stream stream)
        {
            bool bIsHex = false;
            try
            {
                long SavePosition = stream.Position;

                if (stream.CanSeek)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
                
                // find the first whitespace character
                string strLine = string.Empty;

                Char aByte = Convert.ToChar(stream.ReadByte());

                while (!Char.IsWhiteSpace(aByte))
                {
                    strLine += aByte;
                    aByte = Convert.ToChar(stream.ReadByte());
                }

                IntelHEXRecord hexRecord = ParseHEXRecord(strLine);

                if (hexRecord.type != RecordType.Invalid)
                {
                    bIsHex = true;
                }

                if (stream.CanSeek)
                {
                    stream.Seek(SavePosition, SeekOrigin.Begin);
                }
            }
            catch (Exception except)
            {
                Trace.TraceError(except.Message);
            }

            return bIsHex;
        }

        /// <summary>
        /// Makes two attempts, sleeping 100 ms after an IOException such as a file held open
        /// elsewhere; FileNotFoundException is an IOException too, so a missing file also gets the
        /// retry and then false. Other exceptions propagate.
        /// </summary>
        public static bool IsHEXTextFile(string strFileName)
        {
            bool bIsHex = false;

            for (int tryCount = 0; tryCount < 2; tryCount++)
            {
                try
                {
                    using (StreamReader textReader = System.IO.File.OpenText(strFileName))
                    {
                        bIsHex = IsHEXTextStream(textReader.BaseStream);
                    }
                }
                catch (System.IO.IOException)
                {
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                break;
            } 

            return bIsHex;
        }

        /// <summary>
        /// True when the file is a zip whose first .hex entry starts with a valid record; any
        /// failure gives false.
        /// </summary>
        public static bool IsHEXZipFile(string strFileName)
        {
            bool bIsHex = false;

            try
            {
                long decompressedSize = 0;

                Stream hexStream = OpenFirstHEXEntry(strFileName, out decompressedSize);
                if (hexStream != null)
                {
                    bIsHex = IsHEXTextStream(hexStream);
                }
            }
            catch (Exception) { }

            return bIsHex;
        }

        /// <summary>
        /// Plain text is tested first; a zip's first token is not a ':' record, so it fails that
        /// test and then gets the zip test.
        /// </summary>
        public static bool IsHEXFile(string strFileName)
        {
            return IsHEXTextFile(strFileName) || IsHEXZipFile(strFileName);
        }

        /// <summary>
        /// Returns true only when an end-of-file record is reached and no invalid line appears
        /// anywhere in the file; without that record the result is false and the buffer stays
        /// untrimmed. A file that is neither HEX text nor a zip with a .hex entry leaves the stream
        /// null, the StreamReader constructor throws, and the read is traced as failed.
        /// </summary>
        public bool Read(string strFileName)
        {
            bool bSuccess = false;
            bool bInvalidLine = false;
            int  nLineNumber = 0;
            int  nEndOffset = 0;

            _baseAddress = 0; //address of first address
            _currentAddress = 0;
            _segmentAddress = 0;

            try
            {
                // Each Read starts from a fresh 64 KB zeroed buffer.
                _bytes = new byte[kAllocBlockSize];

                IntelHEXRecord record;

                Stream hexFileStream = null;
                long uncompressedSize = 0;
                if (IsHEXTextFile(strFileName))
                {
                    hexFileStream = File.OpenRead(strFileName);
                    uncompressedSize = hexFileStream.Length;
                }
                else if (IsHEXZipFile(strFileName))
                {
                    hexFileStream = OpenFirstHEXEntry(strFileName, out uncompressedSize);
                }

                StreamReader hexFile = new StreamReader(hexFileStream);

                while (!hexFile.EndOfStream)
                {
                    string strLine = hexFile.ReadLine();

                    // Empty lines are skipped and not counted in nLineNumber.
                    if(strLine.Length > 0)
                    {
                        ++nLineNumber;
                        record = ParseHEXRecord(strLine);
                        switch (record.type)
                        {
                            case RecordType.DATA:
                                // The first data record at a nonzero address, with nothing placed
                                // yet, fixes _baseAddress; an image starting at address 0 keeps
                                // base 0.
                                if(_currentAddress == 0 && _baseAddress == 0 && record.address != 0) {
                                    _currentAddress = _baseAddress = (_segmentAddress + record.address);
                                }
                                if(_currentAddress != _segmentAddress+record.address) {
                                    // A forward jump fills the skipped range with 0xFF, clamped to
                                    // the buffer end; a backward jump only moves the write
                                    // position. Example: base 0x0800, 16 bytes at 0x0800, then a
                                    // record at 0x0820: offsets 0x10 to 0x1F become 0xFF and
                                    // writing resumes at offset 0x20.
                                    if(_currentAddress < _segmentAddress+record.address)
                                    {
                                        for(int i=_currentAddress-_baseAddress;i<Math.Min(_segmentAddress+record.address-_baseAddress,_bytes.Length);i++) {
                                            _bytes[i] = 0xff;
                                        }
                                    }
                                    _currentAddress = (_segmentAddress + record.address);
                                }
                                // The buffer grows to the needed end plus another 64 KB of 0xFF:
                                // writing 16 bytes at offset 0xFFF8 into 0x10000 bytes resizes it
                                // to 0x20008.
                                if((_currentAddress-_baseAddress + record.data.Length) > _bytes.Length) 
                                {
                                    int max = _bytes.Length;
                                    int min = _currentAddress-_baseAddress + record.data.Length + kAllocBlockSize;
                                    if(min > max) {
                                        Array.Resize(ref _bytes, min);
                                        for(int i=max; i<min; i++) {
                                            _bytes[i] = 0xff;
                                        }
                                    }
                                }
                                if(_currentAddress == _segmentAddress + record.address)
                                {
                                    // An address below _baseAddress gives a negative offset, and
                                    // Array.Copy throws, failing the whole read.
                                    Array.Copy(record.data, 0, _bytes, _currentAddress-_baseAddress, record.data.Length);

                                    _currentAddress += record.data.Length;
                                    _loadedBytes += record.data.Length;
                                    // Highest offset written so far, used to trim the buffer at
                                    // the end-of-file record.
                                    nEndOffset = Math.Max(nEndOffset, _currentAddress - _baseAddress);
                                }
                                break;
                            case RecordType.EOFR:
                                // A file with a bad line is not read successfully, even though
                                // it ends properly.
                                bSuccess = !bInvalidLine;
                                // Trims to the highest written address. The buffer is sized by
                                // position, not by _loadedBytes.
                                Array.Resize(ref _bytes, nEndOffset);
                                break;
                            case RecordType.ESAR:
                                // Extended segment address: the two data bytes times 16, so 12 34
                                // gives 0x12340. Fewer than two data bytes throw and fail the
                                // read.
                                int segmentBase = ((((int) record.data[0]) * 256) + record.data[1]) * 16;
                                // Only the first segment moves the write position; a later one
                                // leaves it, so a forward jump in the next data record fills the
                                // gap with 0xFF.
                                if(_currentAddress == 0 && _baseAddress == 0 && segmentBase != 0) {
                                    _currentAddress = _baseAddress = segmentBase;
                                }
                                _segmentAddress = segmentBase;
                                break;
                            case RecordType.Invalid:
                                bSuccess = false;
                                bInvalidLine = true;
                                break;
                            case RecordType.ELAR:
                                // Extended linear address: the two data bytes become the upper 16
                                // bits, so 00 01 gives 0x10000; the same first-record rule as for
                                // segments applies.
                                int elarSegmentBase = ((int) record.data[0] << 24) + ((int) record.data[1] << 16);
                                if(_currentAddress == 0 && _baseAddress == 0 && elarSegmentBase != 0) {
                                    _currentAddress = _baseAddress = elarSegmentBase;
                                }
                                _segmentAddress = elarSegmentBase;
                                break;
                            case RecordType.SLAR:
                                // Start linear address: four data bytes, most significant first,
                                // kept only for StartAddress; start segment address records fall
                                // to the default case.
                                _startAddress = ((int) record.data[0] << 24) + ((int) record.data[1] << 16)
                                    + ((int) record.data[2] << 8) + ((int) record.data[3]);
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Closing the reader also closes the underlying stream; after an exception neither
                // is closed here.
                hexFile.Close();
            }
            catch (Exception except)
            {
                Trace.TraceError(except.Message);
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// A line parses only if it starts with ':', every following hex pair sums to 0 modulo 256,
        /// and it is at least 11 characters long (colon, count, address, type, checksum). Example:
        /// ":00000001FF" sums 0x01 + 0xFF to 0x100, which wraps to 0, giving an end-of-file record
        /// with no data. A non-hex pair throws FormatException, and an odd length or a count longer
        /// than the line makes Substring throw; both reach the caller.
        /// </summary>
        private static IntelHEXRecord ParseHEXRecord(string strLine)
        {
            IntelHEXRecord record = new IntelHEXRecord();

            if(strLine.StartsWith(":"))
            {
                byte verification = 0;

                for(int i = 1; i < strLine.Length; i += 2)
                {
                    verification += Convert.ToByte(strLine.Substring(i, 2), 16);
                }
                if (verification == 0 && strLine.Length >= 11)
                {
                    record.data = new byte[Convert.ToByte(strLine.Substring(1, 2), 16)];
                    record.address = Convert.ToUInt16(strLine.Substring(3, 4), 16);
                    record.type = (RecordType) Convert.ToByte(strLine.Substring(7, 2), 16);

                    for(int i = 0; i < record.data.Length; i++)
                    {
                        record.data[i] = Convert.ToByte(strLine.Substring(9 + (i * 2), 2), 16);
                    }
                }
            }

            return record;
        }

        //returns the zero-terminated text starting at nStart
        //returns at most nMaxLength chars if no zero is found
        public String GetString(int nStart, int nMaxLength)
        {
            // nStart is an offset into the image, not an address; each byte becomes the char with
            // the same code, and a start at or past the end gives an empty string.
            string strResult = string.Empty;
            for (int i = nStart; (i < _bytes.Length) && (i - nStart < nMaxLength) && (_bytes[i] != 0); i++)
            {
                strResult = strResult + (Char)_bytes[i];
            }
            return strResult;
        }

        public int StartAddress
        {
            get { return _startAddress; }
        }

        public int BaseAddress
        {
            get { return _baseAddress; }
        }

        public int MaxAddress
        {
            // One past the last address held once Read has trimmed at the end-of-file record.
            get { return _baseAddress + _bytes.Length; }
        }
        
         public int LoadedBytes
	    {
		    get { return _loadedBytes;}
	    }

        /// <summary>
        /// Copies numBytes starting at an absolute address; returns null unless the whole range
        /// lies inside the image, never a partial array.
        /// </summary>
        public byte[] GetBytes(int startAddress, int numBytes)
        {
            byte[] bytesRead = null;

            if ((startAddress >= _baseAddress) && (startAddress + numBytes <= _baseAddress + _bytes.Length))
            {
                bytesRead = new byte[numBytes];

                Array.Copy(_bytes, startAddress - _baseAddress, bytesRead, 0, bytesRead.Length);
            }
            return bytesRead;
        }

        public int IndexOf(string strPattern)
        {
            return IndexOf(strPattern, 0);
        }

        public int IndexOf(string strPattern, int startIndex)
        {
            // The pattern text is converted as ASCII before the byte search.
            byte[] pattern = Encoding.ASCII.GetBytes(strPattern);

            return IndexOf(pattern, startIndex);
        }

        /// <summary>
        /// Returns an array offset, not an address; add BaseAddress to get one. Candidates come
        /// from Array.IndexOf on the first pattern byte and must start below Length minus pattern
        /// length; on a mismatch the search restarts one past the candidate. The pattern needs at
        /// least one byte because pattern[0] is read.
        /// </summary>
        public int IndexOf(byte[] pattern, int startIndex)
        {
            int index = -1;

            if (_bytes != null)
            {
                int i = startIndex;

                int max = _bytes.Length - pattern.Length;

                while (i >= 0 && i < max)
                {
                    i = Array.IndexOf(_bytes, pattern[0], i);
                    if (i != -1)
                    { // Explicitly check that last pattern byte is withing memory block
                        if (i < max)
                        {
                            bool match = true;

                            for (int j = 1; j < pattern.Length; j++)
                            {
                                if (_bytes[i + j] != pattern[j])
                                {
                                    match = false;
                                    i = i + 1; // 1 byte is the amount of preamble to pass
                                    break; // bail for speed!
                                }
                            }

                            if (match)
                            {
                                index = i;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return index;
        }
        
        /// <summary>
        /// Writes the raw bytes of the zip's first .hex entry to strTempFile, replacing any
        /// existing file, in chunks of up to 0xFFFF bytes through the writer's underlying stream.
        /// Returns false when no entry is found or on any exception, which is traced.
        /// </summary>
        public static bool ExtractHexFile(string firmwareFile, string strTempFile)
        {
            bool bSuccess = false;

            try
            {
                long decompressedSize;
                Stream hexStream = OpenFirstHEXEntry(firmwareFile, out decompressedSize);

                if (hexStream != null)
                {
                    byte[] bufferSize64k = new byte[0x10000 - 1];

                    StreamWriter write = new StreamWriter(strTempFile, false);

                    if (write != null)
                    {
                        int bytesRead = 1;

                        while (bytesRead > 0)
                        {
                            bytesRead = hexStream.Read(bufferSize64k, 0, bufferSize64k.Length);

                            if (bytesRead > 0)
                            {
                                write.BaseStream.Write(bufferSize64k, 0, bytesRead);

                                write.Flush();
                            }
                        }
                        bSuccess = true;

                        write.Close();

                        hexStream.Close();
                    }
                }
            }
            catch (Exception except)
            {
                bSuccess = false;
                Trace.TraceError(except.Message);
            }

            return bSuccess;
        }
    }
}
