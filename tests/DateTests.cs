/*
 * Checks that Date steps across month, year and leap-day boundaries, sorts in calendar order, and
 * reads its own display text back.
 */
using System.Collections.Generic;
using Xunit;

namespace DalsaLor.Tests
{
    public class DateTests
    {
        [Fact]
        public void NextAndPreviousCrossMonthYearAndLeapDay()
        {
            Assert.Equal(new Date(2007, 2, 1), new Date(2007, 1, 31).next());
            Assert.Equal(new Date(2008, 1, 1), new Date(2007, 12, 31).next());
            // 2008 is a leap year, so 2/28/2008 steps to 2/29/2008, while 2/28/2007 steps to
            // 3/1/2007.
            Assert.Equal(new Date(2008, 2, 29), new Date(2008, 2, 28).next());
            Assert.Equal(new Date(2007, 3, 1), new Date(2007, 2, 28).next());
            // Stepping back from 3/1/2008 has to land on the leap day.
            Assert.Equal(new Date(2008, 2, 29), new Date(2008, 3, 1).previous());
            Assert.Equal(new Date(2007, 12, 31), new Date(2008, 1, 1).previous());
        }

        [Fact]
        public void SortsInDateOrder()
        {
            List<Date> dates = new List<Date> { new Date(2008, 1, 2), new Date(2007, 12, 31), new Date(2007, 2, 10), new Date(2007, 12, 30) };
            dates.Sort();
            // Sorting goes by year first, so 2/10/2007 precedes 12/30/2007, even though a plain
            // string order would put "12" before "2".
            Assert.Equal(new List<Date> { new Date(2007, 2, 10), new Date(2007, 12, 30), new Date(2007, 12, 31), new Date(2008, 1, 2) }, dates);
            Assert.True(new Date(2008, 1, 1).isAfter(new Date(2007, 12, 31)));
            Assert.True(new Date(2007, 12, 31).isBefore(new Date(2008, 1, 1)));
            // A date is never after itself, because isAfter requires CompareTo to be strictly
            // positive.
            Assert.False(new Date(2007, 12, 31).isAfter(new Date(2007, 12, 31)));
        }

        [Fact]
        public void ReadsBackItsDisplayText()
        {
            Date date = new Date(2007, 11, 5);
            // ForDisplay writes "11/5/2007", and fromReadable must turn that back into the same
            // day date.
            Assert.Equal(date, Date.fromReadable(date.ForDisplay));
        }
    }
}
