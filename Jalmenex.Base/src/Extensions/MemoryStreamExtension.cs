/*
 * MemoryStream helpers for resetting, measuring what is left to read or write, reading
 * little-endian integers, dumping the whole buffer to another stream or a file, and writing
 * encoded text at the current position.
 */
using System.IO;
using System.Text;

namespace Jalmenex.Base.Extensions
{
    public static class MemoryStreamExtension
    {
        public static void Clear(this MemoryStream stream)
        {
            // Drops all content; the capacity is kept and the position moves back to the new end,
            // zero.
            stream.SetLength(0);
        }

        public static long Remaining(this MemoryStream stream)
        {
            return stream.Length - stream.Position;
        }

        public static long RemainingCapacity(this MemoryStream stream)
        {
            return stream.Capacity - stream.Position;
        }

        public static int ReadInt(this MemoryStream stream)
        {
            var b0 = (byte) stream.ReadByte();
            var b1 = (byte) stream.ReadByte();
            var b2 = (byte) stream.ReadByte();
            var b3 = (byte) stream.ReadByte();

            // Bytes are combined lowest first, e.g. 01 02 00 00 gives 0x0201, which is 513.
            return b0 | (b1 << 8) | (b2 << 16) | (b3 << 24);
        }

        public static short ReadShort(this MemoryStream stream)
        {
            var b0 = (byte) stream.ReadByte();
            var b1 = (byte) stream.ReadByte();

            return (short) (b0 | (b1 << 8));
        }

        public static void CopyStream(this MemoryStream stream, Stream outStream)
        {
            // ReadBytes seeks to the start, so the whole buffer is copied whatever the current
            // position, and the position ends at the stream's end.
            var bytes = stream.ReadBytes();
            outStream.Write(bytes, 0, (int) stream.Length);
            outStream.Flush();
        }

        public static void SaveFile(this MemoryStream stream, string fileName, FileMode mode)
        {
            // The mode decides whether an existing file is overwritten, appended to or rejected;
            // the file is closed once the copy ends, even when it throws.
            using (FileStream fout = File.Open(fileName, mode))
            {
                stream.CopyStream(fout);
            }
        }

        public static void WriteASCII(this MemoryStream stream, string content, int offset = 0)
        {
            var bytes = Encoding.ASCII.GetBytes(content);
            // The offset skips that many leading encoded bytes, not characters, and an offset past
            // the byte count gives a negative count, so Write throws.
            stream.Write(bytes, offset, bytes.Length - offset);
        }

        public static void WriteUTF7(this MemoryStream stream, string content, int offset = 0)
        {
            var bytes = Encoding.UTF7.GetBytes(content);
            stream.Write(bytes, offset, bytes.Length - offset);
        }

        public static void WriteUTF8(this MemoryStream stream, string content, int offset = 0)
        {
            var bytes = Encoding.UTF8.GetBytes(content);
            stream.Write(bytes, offset, bytes.Length - offset);
        }

        public static void WriteUTF32(this MemoryStream stream, string content, int offset = 0)
        {
            var bytes = Encoding.UTF32.GetBytes(content);
            stream.Write(bytes, offset, bytes.Length - offset);
        }

        public static void WriteUnicode(this MemoryStream stream, string content, int offset = 0)
        {
            var bytes = Encoding.Unicode.GetBytes(content);
            stream.Write(bytes, offset, bytes.Length - offset);
        }
    }
}
