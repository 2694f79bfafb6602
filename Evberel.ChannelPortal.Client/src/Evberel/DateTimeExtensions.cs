/*
 * Computes age in whole years from a birth date, measured against the local clock.
 */
namespace Evberel;

public static class DateTimeExtensions
{
    public static int CalculateAge(this DateTime dateOfBirth)
    {
        DateTime today = DateTime.Now;
        int age = today.Year - dateOfBirth.Year;
        // The raw year difference is one too high while this year's birthday is still ahead: born
        // in June and checked in May, a difference of 24 gives 23.
        if (dateOfBirth.Date > today.AddYears(-age))
        {
            age--;
        }
        return age;
    }
}
