using System.IO;

namespace Jalmenex.Base.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadBytes(this Stream stream, long offset = 0, SeekOrigin loc = SeekOrigin.Begin)
        {
            stream.Seek(offset, loc);
            // Sizes the buffer from the full length even when the seek offset is not zero; one
            // Read call is assumed to fill it.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int) stream.Length);

            return bytes;
        }
    }
}
