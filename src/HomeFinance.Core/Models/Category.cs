/*
 * Stored category; IsActive lets it drop out of active lists while the rows that use it still
 * point at it.
 */
namespace HomeFinance.Core.Models;

public class Category
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Color { get; set; } = string.Empty;

    public string? Icon { get; set; }

    public TransactionType Type { get; set; }

    public bool IsActive { get; set; }

    public DateTime CreatedAt { get; set; }
}
