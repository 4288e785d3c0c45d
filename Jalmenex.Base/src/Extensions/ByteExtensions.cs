/*
 * Bit-level read and write helpers for bytes and ints built on BitArray: the value is turned into
 * bytes, one bit is read or set by index, and the setters pack the bits back into a number.
 */
using System;
using System.Collections;

namespace Jalmenex.Base.Extensions
{
    public static class ByteExtensions
    {
        /// <summary>
        /// 获取单个数据位信息
        /// </summary>
        /// <param name="value"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool GetBit(this byte value, int index)
        {
            // The byte is widened to a 16-bit value, so indexes 0 to 15 are accepted and 8 to 15
            // always read false; on little-endian machines index 0 is the lowest bit, e.g. 5
            // (binary 101) gives true at index 2.
            BitArray bitArray = new BitArray(BitConverter.GetBytes((Int16)value));
            return bitArray[index];
        }

        public static bool GetBit(this int value, int index)
        {
            BitArray bitArray = new BitArray(BitConverter.GetBytes(value));
            return bitArray[index];
        }

        /// <summary>
        /// 设置单个数据位信息
        /// </summary>
        /// <param name="value"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte SetBit(this byte value, int index, bool state)
        {
            // Eight bits from one byte with index 0 the lowest bit, so index must be 0 to 7; e.g.
            // SetBit(1, 1, true) returns 3.
            var array = new BitArray(new[] { value });
            array.Set(index, state);

            return getByteFromBitArray(array);
        }

        public static int SetBit(this int value, int index, bool state)
        {
            var array = new BitArray(BitConverter.GetBytes(value));
            array.Set(index, state);

            return getIntFromBitArray(array);
        }

        #region Private

        private static int getIntFromBitArray(BitArray bitArray)
        {
            if (bitArray.Length > 32)
                throw new ArgumentException("Argument length shall be at most 32 bits.");

            int[] array = new int[1];
            bitArray.CopyTo(array, 0);
            return array[0];
        }

        private static byte getByteFromBitArray(BitArray bitArray)
        {
            if (bitArray.Length > 8)
                throw new ArgumentException("Argument length shall be at most 32 bits.");

            byte[] array = new byte[1];
            bitArray.CopyTo(array, 0);
            return array[0];
        }

        #endregion
    }
}
