/*
 * Stored recurring expense; NextDueDate is the next occurrence still to be booked, and processing
 * moves it forward by Frequency.
 */
namespace HomeFinance.Core.Models;

public class RecurringExpense
{
    public int Id { get; set; }

    public string Description { get; set; } = string.Empty;

    public decimal Amount { get; set; }

    public int CategoryId { get; set; }

    public Category? Category { get; set; }

    public RecurringFrequency Frequency { get; set; }

    public DateTime NextDueDate { get; set; }

    public bool IsActive { get; set; }
}
