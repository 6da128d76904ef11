/*
 * Category as shown to callers, with its active flag and the transaction type, income or expense,
 * that it belongs to.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class CategoryDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Color { get; set; } = string.Empty;

    public string? Icon { get; set; }

    public bool IsActive { get; set; }

    public TransactionType Type { get; set; }
}
