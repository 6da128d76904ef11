/*
 * Recurring-expense queries for the service, covering all expenses, the active ones, those due
 * within a window and one by id, each with its category included.
 */
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;
using HomeFinance.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Repositories;

/// <summary>
/// Lists load each expense's category, whose name the service hands on.
/// </summary>
public class RecurringExpenseRepository : Repository<RecurringExpense>, IRecurringExpenseRepository
{
    public RecurringExpenseRepository(IDbContextFactory<HomeFinanceDbContext> contextFactory) : base(contextFactory)
    {
    }

    /// <summary>
    /// Overrides the base list so that even the unfiltered list carries categories.
    /// </summary>
    public override Task<List<RecurringExpense>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Include(r => r.Category), cancellationToken);
    }

    /// <summary>
    /// Only active rows, which the service maps for its active list.
    /// </summary>
    public async Task<IEnumerable<RecurringExpense>> GetActiveAsync(CancellationToken cancellationToken = default)
    {
        return await QueryAsync(set => set.Where(r => r.IsActive).Include(r => r.Category), cancellationToken);
    }

    /// <summary>
    /// Active expenses due on or before today plus daysAhead, that whole day included.
    /// </summary>
    public async Task<IEnumerable<RecurringExpense>> GetDueSoonAsync(int daysAhead, CancellationToken cancellationToken = default)
    {
        // An exclusive bound at midnight after the last day: with daysAhead 0 on 5 March, to is 6
        // March 00:00, so an expense due at any time on 5 March or earlier matches.
        var to = DateTime.Today.AddDays(daysAhead + 1);
        return await QueryAsync(set => set.Where(r => r.IsActive && r.NextDueDate < to).Include(r => r.Category), cancellationToken);
    }

    public async Task<RecurringExpense?> GetByIdWithCategoryAsync(int id, CancellationToken cancellationToken = default)
    {
        // Loads the matches and keeps the first; Id is the key, so there is at most one.
        var expenses = await QueryAsync(set => set.Where(r => r.Id == id).Include(r => r.Category), cancellationToken);
        return expenses.FirstOrDefault();
    }
}
