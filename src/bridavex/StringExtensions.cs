/*
 * Returns the UTF-16 little-endian bytes of a string; converting from Encoding.Unicode to itself
 * leaves those bytes unchanged.
 */
using System.Text;

namespace bridavex
{
    internal static class StringExtensions
    {
        public static byte[] ToUTF16Array(this string src)
        {
            System.Text.Encoding source = Encoding.Unicode;
            System.Text.Encoding utf16 = Encoding.Unicode;
            byte[] bytes = source.GetBytes(src);
            return Encoding.Convert(source, utf16, bytes);
        }
    }
}
