/*
 * Input to change a budget, identified by Id, which must be positive.
 */
namespace HomeFinance.Core.DTOs;

public class UpdateBudgetDto
{
    public int Id { get; set; }

    public int CategoryId { get; set; }

    public decimal Amount { get; set; }

    public int Month { get; set; }

    public int Year { get; set; }
}
