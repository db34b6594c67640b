/*
 * Reads a null-terminated ANSI string from native memory, and round-trips a string through UTF-8,
 * which replaces unpaired surrogates with U+FFFD.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BRIREREL
{
    public class BRIRERELTextCoding
    {
        private static UTF8Encoding UTF8 = new UTF8Encoding();

        public static string StringFromPtr(IntPtr ptr)
        {
            return Marshal.PtrToStringAnsi(ptr);
        }

        public static string ToAnsiString(string str)
        {
            return UTF8.GetString(UTF8.GetBytes(str));
        }
    }
}
