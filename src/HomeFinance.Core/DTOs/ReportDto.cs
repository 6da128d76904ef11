/*
 * Stored report as shown to callers: a period, its income and expense totals, a balance and the
 * time it was generated.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class ReportDto
{
    public int Id { get; set; }

    public ReportType ReportType { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public decimal TotalIncome { get; set; }

    public decimal TotalExpense { get; set; }

    public decimal Balance { get; set; }

    public DateTime GeneratedAt { get; set; }
}
