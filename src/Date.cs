/*
 * Models immutable dates of two kinds, a calendar day or a whole month, with stepping, ordering,
 * equality, and reading from display text or file names. Next and previous both go through shift,
 * which lets DateTime handle month ends, year ends and leap days. A month date keeps day 0, so in
 * CompareTo it sorts before every day of its own month. The grids' file names and the input
 * window's date lists both turn into Date values through fromFileName and fromReadable.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace DalsaLor
{
    /// <summary>
    /// A calendar day, or a whole month. Dates never change; next and previous return new ones.
    /// </summary>
    public class Date : IComparable<Date>
    {
        public enum DateType
        {
            YearMonthDay,
            YearMonth
        }

        /// <summary>
        /// A month date with year 0 and month 0, so it compares before every date whose year is
        /// positive.
        /// </summary>
        public static readonly Date NOT_A_DATE = new Date(0, 0);

        private readonly int year;
        private readonly int month;
        private readonly int day;
        private readonly DateType type;

        public Date(int year, int month, int day)
        {
            this.year = year;
            this.month = month;
            this.day = day;
            this.type = DateType.YearMonthDay;
        }

        public Date(int year, int month)
        {
            this.year = year;
            this.month = month;
            this.type = DateType.YearMonth;
        }

        public int Year
        {
            get { return year; }
        }

        public int Month
        {
            get { return month; }
        }

        /// <summary>
        /// 0 for a month date.
        /// </summary>
        public int Day
        {
            get { return day; }
        }

        public DateType TypeOfDate
        {
            get { return type; }
        }

        /// <summary>
        /// The day after, or the month after for a month date.
        /// </summary>
        public Date next()
        {
            return shift(1);
        }

        public Date previous()
        {
            return shift(-1);
        }

        private Date shift(int step)
        {
            // A month date steps from the first of its month, so AddMonths never has to clamp a
            // day, e.g. month 12/2007 plus one gives 1/2008.
            if (type == DateType.YearMonth)
            {
                DateTime m = new DateTime(year, month, 1).AddMonths(step);
                return new Date(m.Year, m.Month);
            }
            // AddDays carries across month, year and leap days, e.g. 2/28/2008 plus one gives
            // 2/29/2008.
            DateTime d = new DateTime(year, month, day).AddDays(step);
            return new Date(d.Year, d.Month, d.Day);
        }

        public bool isAfter(Date other)
        {
            return CompareTo(other) > 0;
        }

        public bool isBefore(Date other)
        {
            return CompareTo(other) < 0;
        }

        /// <summary>
        /// Orders by year, then month, then day, so 12/31/2007 comes before 1/2/2008; the kind of
        /// date plays no part.
        /// </summary>
        public int CompareTo(Date other)
        {
            if (year != other.year)
                return year.CompareTo(other.year);
            if (month != other.month)
                return month.CompareTo(other.month);
            return day.CompareTo(other.day);
        }

        public override bool Equals(object obj)
        {
            Date other = obj as Date;
            // A month date never equals a day date here, because the kinds must match as well as
            // all three fields.
            return other != null && other.type == type && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            // Built from the same three fields as Equals, so equal dates hash alike, e.g.
            // 12/30/2007 gives (2007*13+12)*32+30 = 835326.
            return (year * 13 + month) * 32 + day;
        }

        /// <summary>
        /// month/day/year, or month/year for a month date; fromReadable reads it back.
        /// </summary>
        public string ForDisplay
        {
            get
            {
                if (type == DateType.YearMonth)
                    return month + "/" + year;
                return month + "/" + day + "/" + year;
            }
        }

        public static Date fromReadable(string text)
        {
            // Two parts are read as month/year, e.g. "11/2007" gives month 11 of 2007; otherwise
            // "11/5/2007" gives 11/5/2007. A text with no slash reaches parts[2] and throws
            // IndexOutOfRangeException.
            string[] parts = text.Split('/');
            if (parts.Length == 2)
                return new Date(int.Parse(parts[1]), int.Parse(parts[0]));
            return new Date(int.Parse(parts[2]), int.Parse(parts[0]), int.Parse(parts[1]));
        }

        /// <summary>
        /// Left-pads with zeros to the width, e.g. pad(7, 2) gives "07"; longer values are kept
        /// whole.
        /// </summary>
        public static string pad(int value, int width)
        {
            return value.ToString().PadLeft(width, '0');
        }

        /// <summary>
        /// Reads the first yyyyMMdd (or else yyyyMM) run of digits in the file's name; throws a
        /// FormatException when there is none.
        /// </summary>
        public static Date fromFileName(string fileName)
        {
            // At each position the eight-digit choice is tried first, so "a_20071230" gives a day
            // date and "a_200712" a month date; a longer run gives its first eight digits.
            string digits = Regex.Match(Path.GetFileNameWithoutExtension(fileName), @"\d{8}|\d{6}").Value;
            if (digits.Length == 6)
            {
                DateTime m = DateTime.ParseExact(digits, "yyyyMM", CultureInfo.InvariantCulture);
                return new Date(m.Year, m.Month);
            }
            DateTime d = DateTime.ParseExact(digits, "yyyyMMdd", CultureInfo.InvariantCulture);
            return new Date(d.Year, d.Month, d.Day);
        }
    }
}
