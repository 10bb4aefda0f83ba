/*
 * Builds Intel HEX text for the tests: Record produces one checksummed record line, and
 * WriteFirmware splits a small image into 16-byte data records followed by an end record.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Tests
{
    /// <summary>
    /// Writes Intel HEX files for the tests.
    /// </summary>
    static class IntelHex
    {
        public static string Record(int address, int type, params byte[] data)
        {
            // The checksum covers the byte count, both address bytes and the type, then each data
            // byte added in the loop.
            int sum = data.Length + (address >> 8) + (address & 0xFF) + type;
            StringBuilder text = new StringBuilder(string.Format(":{0:X2}{1:X4}{2:X2}", data.Length, address, type));
            foreach (byte b in data)
            {
                text.Append(b.ToString("X2"));
                sum += b;
            }
            // Negating the sum and keeping the low byte makes all bytes of the record add to zero
            // modulo 256. For example, Record(0, 1) gives a sum of 1 and the line ":00000001FF".
            return text.Append(((byte)(-sum)).ToString("X2")).ToString();
        }

        /// <summary>
        /// A firmware image for a product and version: some code bytes and the info block.
        /// </summary>
        public static void WriteFirmware(string path, ProductIDs product, int major, int minor)
        {
            List<byte> image = new List<byte> { 0x12, 0x34, 0x56, 0x78, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x10 };
            // After the code bytes comes the ASCII info block: the marker, then product number,
            // major and minor separated by commas, ended by the 0 added next.
            image.AddRange(Encoding.ASCII.GetBytes(string.Format("{0}{1},{2},{3}", sytaZoProtocol.FirmwareInfoMarker, (int)product, major, minor)));
            image.Add(0);
            List<string> lines = new List<string>();
            // Records go at consecutive 16-byte offsets from 0, and the last one holds whatever
            // remains.
            for (int offset = 0; offset < image.Count; offset += 16)
                lines.Add(Record(offset, 0, image.GetRange(offset, System.Math.Min(16, image.Count - offset)).ToArray()));
            lines.Add(Record(0, 1));
            File.WriteAllLines(path, lines);
        }
    }
}
