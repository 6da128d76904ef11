/*
 * Input to change a recurring expense; the service takes the id as a separate argument, and
 * IsActive can pause it.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class UpdateRecurringExpenseDto
{
    public string Description { get; set; } = string.Empty;

    public decimal Amount { get; set; }

    public int CategoryId { get; set; }

    public RecurringFrequency Frequency { get; set; }

    public DateTime NextDueDate { get; set; }

    public bool IsActive { get; set; }
}
