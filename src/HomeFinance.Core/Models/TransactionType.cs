/*
 * Marks a transaction as income or expense; values start at 1, leaving the default 0 unnamed.
 */
namespace HomeFinance.Core.Models
{
    public enum TransactionType
    {
        Income = 1,
        Expense = 2
    }
}
