using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Extensions
{
    /// <summary>
    /// Provides Extensions to platform DataTime and overloads.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Gets the end of the month based on <see cref="DateTime"/> represented by datetime <paramref name="dt"/>. 
        /// </summary>
        /// <param name="dt">The date.</param>
        /// <returns>the end of the month for the given date.</returns>
        public static DateTime EndOfMonth(this DateTime dt)
        {
            // Moves to day 1 before adding a month so AddMonths never clamps a short month;
            // 2024-01-31 gives 2024-02-01, then 2024-03-01, then 2024-02-29. The time is dropped
            // and the result is midnight of the last day.
            return dt.Date.AddDays(1 - dt.Day).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Truncates the supplied date to the sarting midnight of the calendar date.
        /// </summary>
        /// <param name="dt">THe datetime.</param>
        /// <returns>The truncated datetime.</returns>
        public static DateTimeOffset TruncateToCalendarDate(this DateTimeOffset dt)
        {
            // Keeps the input's own offset, so the calendar day is the one local to that offset
            // and not the UTC day.
            return new DateTimeOffset(dt.Year, dt.Month, dt.Day, 0, 0, 0, offset: dt.Offset);
        }

        /// <summary>
        /// Provides the number of days from <paramref name="dt1"/> to <paramref name="dt2"/>.
        /// </summary>
        /// <param name="dt1">The 'higher' (i.e. later) date you want to compare to determine the number of days between 2 dates.</param>
        /// <param name="dt2">The 'lower' (i.e earlier) date you want to compare to determine the number of days between 2 dates.</param>
        /// <returns>the number of days between the two provided dates.</returns>
        public static int GetCalendarDayDifference(this DateTimeOffset dt1, DateTimeOffset dt2)
        {
            // Each side is cut to midnight before subtracting, so 2 Jan 00:30 minus 1 Jan 23:30
            // counts as 1 day even though only an hour passed.
            var difference = TruncateToCalendarDate(dt1) - TruncateToCalendarDate(dt2);

            // The cast truncates toward zero. The result is negative when dt1 is the earlier day.
            // Two midnights in different offsets can differ by a part-day, which is dropped.
            return (int)difference.TotalDays;
        }

        /// <summary>
        /// Determines whether the calendar day for <paramref name="dt"/> falls between today and days from now.
        /// </summary>
        /// <param name="dt">The date to evaluate the date range for.</param>
        /// <param name="days">the number of days from now to consider the date range restrictions for.</param>
        /// <returns>true if the date is within a number of days.</returns>
        public static bool CalendarDayIsWithinDaysFromNow(this DateTimeOffset dt, int days)
        {
            var dtTruncated = TruncateToCalendarDate(dt);
            // DateTimeOffset.Now carries the host's local offset, while dt keeps its own, so
            // "today" is the host's calendar day.
            var dtTruncatedNow = TruncateToCalendarDate(DateTimeOffset.Now);
            // Both ends are inclusive, so today counts and days = 0 matches only today. Comparison
            // is by UTC instant, and a negative days value never matches.
            return dtTruncated >= dtTruncatedNow && dtTruncated <= dtTruncatedNow.AddDays(days);
        }
    }
}
