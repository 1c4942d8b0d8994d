/*
 * Keeps named shared-memory blocks of 1024 bytes that other processes can open by name. Create
 * makes a block and keeps its handle in a list so the block stays alive. WriteString and
 * ReadString open the block by name on each call and close it afterward, and Release disposes the
 * kept handles. Text goes in as UTF-16 bytes and comes back without trailing zeros.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;

namespace bridavex
{
    internal static class ShareMemory
    {
        const int MemorySize = 1024; // バッファサイズ

        /// <summary>
        /// Each handle is paired with its name because Release looks handles up by name; creating
        /// the same name twice gives two entries.
        /// </summary>
        static List<KeyValuePair<MemoryMappedFile,string>> _mmf = new List<KeyValuePair<MemoryMappedFile,string>>();

        public static bool Exist(string name)
        {
            // Any failure to open the block, such as no block having that name, gives false.
            var ret = false;
            try
            {
                using(var old = MemoryMappedFile.OpenExisting(name))
                {
                    ret = true;
                }
            }
            catch
            {
            }
            return ret;
        }

        public static bool Create(string name, int size = MemorySize)
        {
            var mmf = MemoryMappedFile.CreateNew(name, MemorySize);
            _mmf.Add(new KeyValuePair<MemoryMappedFile, string>(mmf,name));
            return true;
        }

        public static void WriteString(string name, string str)
        {
            var mmf = MemoryMappedFile.OpenExisting(name);
            var accessor = mmf.CreateViewAccessor();
            var utf16Bytes = str.ToUTF16Array(); // UTF16として書き込む

            // The block is cleared first, so shorter text leaves nothing of a longer one before it.
            accessor.WriteArray(0, new byte[MemorySize], 0, MemorySize);
            // 書き込みバッファ確認
            if (utf16Bytes.Length > MemorySize)
            {
                // バッファサイズオーバー
                str = "Buffer Over";
                // More than 1024 bytes, that is over 512 UTF-16 code units, is replaced by the
                // text "Buffer Over".
                utf16Bytes = str.ToUTF16Array();
                accessor.Write(0, utf16Bytes.Length);
                accessor.WriteArray(0, utf16Bytes, 0, utf16Bytes.Length);
            }
            else
            {
                // バッファ内
                accessor.Write(0, utf16Bytes.Length);
                accessor.WriteArray(0, utf16Bytes, 0, utf16Bytes.Length);
            }
            accessor.Dispose();
            mmf.Dispose();
        }

        public static string ReadString(string name)
        {
            var mmf = MemoryMappedFile.OpenExisting(name);
            var accessor = mmf.CreateViewAccessor();
            // The whole block is read and decoded, so the zero bytes after the text become '\0'
            // characters that the trims below remove; "ab" followed by zeros reads back as "ab".
            var bytes = new byte[MemorySize];
            accessor.ReadArray(0, bytes, 0, bytes.Length);//lengthは不要　ヌルで切れるので

            // C#はUTF16として認識する GetstringしてもNull文字まで返してくるのですこし細工。
            var str = Encoding.Unicode.GetString(bytes).TrimEnd('\0').TrimEnd('\r').TrimEnd('\n').TrimEnd('\t');

            accessor.Dispose();
            mmf.Dispose();

            return str;
        }

        public static void Release(string name)
        {
            try
            {
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(name))
                {
                    // The handles stored by Create are disposed and removed, letting the block be
                    // freed.
                    _mmf.FindAll(x => x.Value == name).ForEach(x => x.Key.Dispose());
                    _mmf.RemoveAll(x => x.Value == name);
                    mmf.Dispose();
                    GC.Collect();
                }
            }
            catch
            {
            }
        }

    }
}
