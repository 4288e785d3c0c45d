/*
 * Trims characters matching a predicate from both ends by scanning forward to the first kept
 * character, then backward to the last one, and returning the span between.
 */
using System;

namespace Jalmenex.Base.Extensions
{
    public static class StringExtension
    {
        public static string Trim(this string str, Func<char, bool> predicate)
        {
            int left = 0, right = str.Length - 1;
            bool trimRight = false;

            while (left <= right)
            {
                int pos = trimRight ? right : left;
                bool trim = predicate.Invoke(str[pos]);

                if (!trimRight)
                {
                    if (!trim)
                    {
                        trimRight = true;
                        continue;
                    }

                    left++;
                }
                else
                {
                    if (!trim)
                    {
                        break;
                    }

                    right--;
                }
            }

            // E.g. "--ab-" with c == '-' gives left 2 and right 3, so "ab"; if every character
            // matches, left passes right and the result is empty.
            return str.Substring(left, right + 1 - left);
        }
    }
}
