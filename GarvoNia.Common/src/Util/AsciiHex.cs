using System.Text;

namespace GarvoNia.Common.Util
{
    /// <summary>
    /// Hex text of byte buffers for trace messages.
    /// </summary>
    public static class AsciiHex
    {
        /// <summary>
        /// Two hex digits per byte; with spaced set the bytes are separated by a space.
        /// </summary>
        public static string AsASCIIHex(byte[] bytes, bool spaced)
        {
            if (bytes == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(bytes.Length * 3);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (spaced && i > 0)
                    sb.Append(' ');
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
