/*
 * Carries replacement values for the transaction with the given Id, and the update path copies
 * every field onto the stored record, so an unset Date stays at DateTime's default.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class UpdateTransactionDto
{
    public int Id { get; set; }

    public TransactionType Type { get; set; }

    public decimal Amount { get; set; }

    public string Description { get; set; } = string.Empty;

    public int CategoryId { get; set; }

    public DateTime Date { get; set; }

    public string? AttachmentPath { get; set; }
}
