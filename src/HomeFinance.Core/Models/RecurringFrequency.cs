/*
 * Says how often a recurring item repeats; numbering starts at 1, so the default 0 matches no
 * member.
 */
namespace HomeFinance.Core.Models
{
    public enum RecurringFrequency
    {
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Yearly = 4
    }
}
