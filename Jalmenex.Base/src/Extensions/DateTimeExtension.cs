/*
 * Formats a DateTime as a time of day or as a date in year-first or day-first order, using dots
 * for display and hyphens for file names.
 */
using System;

namespace Jalmenex.Base.Extensions
{
    public static class DateTimeExtension
    {
        public static string ToTimeString(this DateTime dateTime)
        {
            // HH is the 24-hour clock, and each colon is replaced by the current culture's time
            // separator.
            return dateTime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// local datetime
        /// </summary>
        public static string ToDateString(this DateTime dateTime, bool bFirstYear = false)
        {
            if (bFirstYear)
                return dateTime.ToString("yyyy.MM.dd");
            else
                return dateTime.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// 文件名用的日期
        /// </summary>
        public static string ToFileDateString(this DateTime dateTime, bool bFirstYear = true)
        {
            if (bFirstYear)
                return dateTime.ToString("yyyy-MM-dd");
            else
                return dateTime.ToString("dd-MM-yyyy");
        }
    }
}
