/*
 * Carries the fields a caller supplies to create a transaction, and Date falls back to the current
 * UTC time when the caller leaves it unset.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class CreateTransactionDto
{
    public TransactionType Type { get; set; }

    public decimal Amount { get; set; }

    public string Description { get; set; } = string.Empty;

    public int CategoryId { get; set; }

    public DateTime Date { get; set; } = DateTime.UtcNow;

    public string? AttachmentPath { get; set; }
}
