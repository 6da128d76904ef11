/*
 * Stored budget: one amount per category, month and year; the repository's WithCategory queries
 * load Category.
 */
namespace HomeFinance.Core.Models;

public class Budget
{
    public int Id { get; set; }

    public int CategoryId { get; set; }

    public Category? Category { get; set; }

    public decimal Amount { get; set; }

    public int Month { get; set; }

    public int Year { get; set; }

    public DateTime CreatedAt { get; set; }
}
