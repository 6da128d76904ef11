/*
 * Transaction as shown to callers, with its category's name and colour copied in; Amount is
 * entered above zero for both types, so Type, not the sign, tells income from expense.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class TransactionDto
{
    public int Id { get; set; }

    public TransactionType Type { get; set; }

    public decimal Amount { get; set; }

    public string Description { get; set; } = string.Empty;

    public int CategoryId { get; set; }

    public string CategoryName { get; set; } = string.Empty;

    public string CategoryColor { get; set; } = string.Empty;

    public DateTime Date { get; set; }

    public string? AttachmentPath { get; set; }
}
