/*
 * Checks that HEXFileReader turns Intel HEX record lines into a flat byte image. Each file is
 * built with IntelHex.Record in a temp path and deleted in a finally block. The first test follows
 * an extended linear address record, data records, a start address record and the end record, and
 * checks that the gap between records reads as 0xFF. The second reads the same format from inside
 * a zip, with a change of upper address and records out of address order, then expects a broken
 * checksum to be refused.
 */
using System.IO;
using GarvoNia.Common.Util;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace GarvoNia.Tests
{
    public class HEXFileReaderTests
    {
        [Fact]
        public void ReadsAnIntelHexFileAndFillsGapsWithFF()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[]
            {
                IntelHex.Record(0, 4, 0x00, 0x01),                       // upper address 0x0001xxxx
                IntelHex.Record(0x0100, 0, 0x52, 0x30, 0x38, 0x00),      // "R08" at 0x10100
                IntelHex.Record(0x0108, 0, 0xAA, 0xBB),                  // a gap of four bytes before it
                IntelHex.Record(0, 5, 0x00, 0x01, 0x01, 0x00),           // start address
                IntelHex.Record(0, 1),
            });
            try
            {
                Assert.True(HEXFileReader.IsHEXFile(path));
                HEXFileReader reader = new HEXFileReader();
                Assert.True(reader.Read(path));
                // The type 4 record supplies the upper 16 bits of the address, so 0x0001 gives
                // 0x10000.
                Assert.Equal(0x10000, reader.BaseAddress);
                // The type 5 record's four data bytes 00 01 01 00 form 0x00010100.
                Assert.Equal(0x10100, reader.StartAddress);
                // The last data record starts at 0x10108 and holds two bytes, so the end is
                // 0x10108 + 2 = 0x1010A.
                Assert.Equal(0x1010A, reader.MaxAddress);
                // Only data bytes count: four from the first record plus two from the second.
                Assert.Equal(6, reader.LoadedBytes);
                // The offset 0x100 is given here rather than the absolute 0x10100 used by GetBytes
                // below. The result stops at the 0x00 byte even though ten characters are allowed.
                Assert.Equal("R08", reader.GetString(0x100, 10));
                // 0x10103 holds the trailing 0x00 of the first record, 0x10104 to 0x10107 were
                // never written and read 0xFF, and AA BB sit at 0x10108.
                Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xAA, 0xBB }, reader.GetBytes(0x10103, 7));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadsAZippedFileWithSegmentJumpsAndOutOfOrderRecordsAndRefusesABadLine()
        {
            string hex = Path.GetTempFileName();
            string zip = Path.GetTempFileName();
            // The second type 4 record moves the upper address to 0x0002. The last data record
            // therefore lands at 0x20000, below the record written before it.
            File.WriteAllLines(hex, new[]
            {
                IntelHex.Record(0, 4, 0x00, 0x01),
                IntelHex.Record(0x0000, 0, 0x11, 0x22, 0x33, 0x44),      // 0x10000
                IntelHex.Record(0, 4, 0x00, 0x02),
                IntelHex.Record(0x0010, 0, 0x55, 0x66),                  // 0x20010, after a gap
                IntelHex.Record(0x0000, 0, 0x77),                        // back to 0x20000
                IntelHex.Record(0, 1),
            });
            try
            {
                // The zip holds the HEX text as a single entry, and Read must find it there from
                // the zip's path alone.
                using (ZipOutputStream output = new ZipOutputStream(File.Create(zip)))
                {
                    output.PutNextEntry(new ZipEntry("image.hex"));
                    byte[] text = File.ReadAllBytes(hex);
                    output.Write(text, 0, text.Length);
                }
                HEXFileReader reader = new HEXFileReader();
                Assert.True(reader.Read(zip));
                // MaxAddress is the highest end seen, 0x20010 + 2, even though the last record
                // went back to 0x20000.
                Assert.Equal(0x20012, reader.MaxAddress);
                // The image spans both segments, and bytes between them read as 0xFF.
                Assert.Equal(new byte[] { 0x44, 0xFF, 0xFF }, reader.GetBytes(0x10003, 3));
                Assert.Equal(new byte[] { 0x77, 0xFF, 0xFF }, reader.GetBytes(0x20000, 3));
                Assert.Equal(new byte[] { 0xFF, 0x55, 0x66 }, reader.GetBytes(0x2000F, 3));
                // The zip is closed again: it can be opened for writing alone.
                new FileStream(zip, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

                string[] lines = File.ReadAllLines(hex);
                // lines[3] is the 0x20010 record. Its correct checksum is -(2 + 0x10 + 0x55 +
                // 0x66) = 0x33, so putting "00" in place of its last two hex digits makes the sum
                // fail.
                lines[3] = lines[3].Substring(0, lines[3].Length - 2) + "00";
                File.WriteAllLines(hex, lines);
                Assert.False(new HEXFileReader().Read(hex));
            }
            finally
            {
                File.Delete(hex);
                File.Delete(zip);
            }
        }
    }
}
