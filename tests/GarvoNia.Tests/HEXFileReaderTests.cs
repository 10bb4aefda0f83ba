using System.IO;
using GarvoNia.Common.Util;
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
                Assert.Equal(0x10000, reader.BaseAddress);
                Assert.Equal(0x10100, reader.StartAddress);
                Assert.Equal(0x1010A, reader.MaxAddress);
                Assert.Equal(6, reader.LoadedBytes);
                Assert.Equal("R08", reader.GetString(0x100, 10));
                Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xAA, 0xBB }, reader.GetBytes(0x10103, 7));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
