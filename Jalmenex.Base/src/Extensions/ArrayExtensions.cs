/*
 * Extension that overwrites every element of an array with one value, in place.
 */
namespace Jalmenex.Base.Extensions
{
    public static class ArrayExtensions
    {
        public static void Fill<T>(this T[] buffer, T value)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = value;
            }
        }
    }
}
