/*
 * Recurring expense as shown to callers; CategoryName is empty when the category was not loaded,
 * because the service's mapping falls back to an empty string.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class RecurringExpenseDto
{
    public int Id { get; set; }

    public string Description { get; set; } = string.Empty;

    public decimal Amount { get; set; }

    public int CategoryId { get; set; }

    public string CategoryName { get; set; } = string.Empty;

    public RecurringFrequency Frequency { get; set; }

    public DateTime NextDueDate { get; set; }

    public bool IsActive { get; set; }
}
