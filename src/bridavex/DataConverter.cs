/*
 * Turns text into Base64 and back. Encrypt takes the UTF-16 little-endian bytes and inverts every
 * bit before Base64 encoding, and Decrypt undoes both steps in reverse, so Decrypt(Encrypt(s))
 * returns s.
 */
using System;

namespace bridavex
{
    internal static class DataConverter
    {
        public static string Encrypt(string str)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Inverting a byte twice restores it, which is why Decrypt runs this same loop;
                // 0x41 becomes 0xBE.
                bytes[i] = (byte)~bytes[i];
            }
            str = EncodeBase64(bytes);
            return str;
        }

        public static string Decrypt(string str)
        {
            byte[] bytes = DecodeBase64(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)~bytes[i];
            }
            str = System.Text.Encoding.Unicode.GetString(bytes);
            return str;
        }

        static string EncodeBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        static byte[] DecodeBase64(string strBase64)
        {
            return Convert.FromBase64String(strBase64);
        }
    }
}
