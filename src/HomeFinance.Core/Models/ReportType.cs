/*
 * Kinds of report: monthly, yearly or custom; values start at 1, leaving the default 0 unnamed.
 */
namespace HomeFinance.Core.Models
{
    public enum ReportType
    {
        Monthly = 1,
        Yearly = 2,
        Custom = 3
    }
}
