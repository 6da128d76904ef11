/*
 * Budget for one category and month as shown to callers, joined with its category's name and
 * colour and with spending figures.
 */
namespace HomeFinance.Core.DTOs;

public class BudgetDto
{
    public int Id { get; set; }

    public int CategoryId { get; set; }

    public string CategoryName { get; set; } = string.Empty;

    public string CategoryColor { get; set; } = string.Empty;

    public decimal Amount { get; set; }

    public int Month { get; set; }

    public int Year { get; set; }

    public decimal SpentAmount { get; set; }

    public decimal RemainingAmount { get; set; }

    /// <summary>
    /// A percentage, not a fraction: 100 spent of 500 reads 20.
    /// </summary>
    public decimal PercentageUsed { get; set; }

    public DateTime CreatedAt { get; set; }
}
