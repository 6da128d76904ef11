/*
 * Stored transaction: Date is when it happened, while CreatedAt and UpdatedAt record when it was
 * written; recurring processing sets Date to the due date.
 */
namespace HomeFinance.Core.Models;

public class Transaction
{
    public int Id { get; set; }

    public TransactionType Type { get; set; }

    public decimal Amount { get; set; }

    public string Description { get; set; } = string.Empty;

    public int CategoryId { get; set; }

    public Category? Category { get; set; }

    public DateTime Date { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime? UpdatedAt { get; set; }

    public string? AttachmentPath { get; set; }
}
