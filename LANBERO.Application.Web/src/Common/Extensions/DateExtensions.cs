/*
 * Computes the next payment date on a fixed renewal day of the month. The day is clamped to the
 * month's last day, and yearly cycles are pushed eleven months further.
 */
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.Common.Extensions;

public static class DateExtensions
{
    public static DateTimeOffset GetNextPaymentDate(this DateTimeOffset startDate, int renewalDay, BillingCycle cycle, bool includeStartDate = false)
    {
        if (renewalDay < 1 || renewalDay > 31)
        {
            throw new ArgumentOutOfRangeException(nameof(renewalDay), "Renewal day must be between 1 and 31");
        }

        if (!includeStartDate)
        {
            startDate = startDate.AddDays(1); // Move to the next day
        }

        // For example, with a start of 20 Jan and renewal day 15, the next day is 21 Jan, which is
        // past 15. It moves to 21 Feb and becomes 15 Feb; a yearly cycle would give 15 Jan the
        // next year.
        if (startDate.Day > renewalDay)
        {
            startDate = startDate.AddMonths(1);
        }

        if (cycle == BillingCycle.Yearly)
        {
            startDate = startDate.AddMonths(11);
        }

        // Rebuilds the date from year and month alone, so the time of day is dropped. A renewal
        // day of 31 in February becomes 28 or 29.
        return new DateTime(startDate.Year, startDate.Month, Math.Min(renewalDay, DateTime.DaysInMonth(startDate.Year, startDate.Month)));
    }
}
