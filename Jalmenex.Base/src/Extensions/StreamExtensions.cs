using System.IO;

namespace Jalmenex.Base.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadBytes(this Stream stream, long offset = 0, SeekOrigin loc = SeekOrigin.Begin)
        {
            stream.Seek(offset, loc);
            // One Read call is assumed to fill the buffer.
            var bytes = new byte[stream.Length - stream.Position];
            stream.Read(bytes, 0, bytes.Length);

            return bytes;
        }
    }
}
