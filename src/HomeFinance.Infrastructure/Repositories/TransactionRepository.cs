/*
 * Transaction queries by date range and by category, totals by type, and WithCategory variants
 * that include the category for display. Every date-range method goes through InRange, so they all
 * share the same whole-day bounds.
 */
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;
using HomeFinance.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Repositories;

/// <summary>
/// A date range holds its whole end day: callers pass the last day at midnight.
/// </summary>
public class TransactionRepository : Repository<Transaction>, ITransactionRepository
{
    public TransactionRepository(IDbContextFactory<HomeFinanceDbContext> contextFactory) : base(contextFactory)
    {
    }

    public Task<List<Transaction>> GetByDateRangeAsync(DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => InRange(set, startDate, endDate), cancellationToken);
    }

    public Task<List<Transaction>> GetByCategoryIdAsync(int categoryId, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Where(t => t.CategoryId == categoryId), cancellationToken);
    }

    /// <summary>
    /// Sums in memory after loading the rows, so an empty range gives 0; with amounts entered above
    /// zero, each type's total is non-negative.
    /// </summary>
    public async Task<decimal> GetTotalByTypeAsync(TransactionType type, DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default)
    {
        var transactions = await QueryAsync(set => InRange(set, startDate, endDate).Where(t => t.Type == type), cancellationToken);
        return transactions.Sum(t => t.Amount);
    }

    public Task<List<Transaction>> GetAllWithCategoryAsync(CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Include(t => t.Category), cancellationToken);
    }

    public Task<List<Transaction>> GetByDateRangeWithCategoryAsync(DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => InRange(set, startDate, endDate).Include(t => t.Category), cancellationToken);
    }

    /// <summary>
    /// Example: a start of 1 Feb 14:00 and an end of 29 Feb 2024 00:00 give from 1 Feb 00:00 and to
    /// 1 Mar 00:00, so a transaction at 29 Feb 18:00 counts and one on 1 Mar does not; the start's
    /// time of day is dropped as well.
    /// </summary>
    private static IQueryable<Transaction> InRange(IQueryable<Transaction> set, DateTime startDate, DateTime endDate)
    {
        var from = startDate.Date;
        var to = endDate.Date.AddDays(1);
        return set.Where(t => t.Date >= from && t.Date < to);
    }
}
