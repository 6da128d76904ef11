/*
 * Budget queries: each method gives the base QueryAsync a function that shapes the budget set by
 * period, category or year, and the WithCategory variants also include the category so that its
 * name and colour can be shown.
 */
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;
using HomeFinance.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Repositories;

public class BudgetRepository : Repository<Budget>, IBudgetRepository
{
    public BudgetRepository(IDbContextFactory<HomeFinanceDbContext> contextFactory) : base(contextFactory)
    {
    }

    /// <summary>
    /// Budgets come back without their category; callers that need its name use the WithCategory
    /// variant below.
    /// </summary>
    public Task<List<Budget>> GetByMonthYearAsync(int month, int year, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Where(b => b.Month == month && b.Year == year), cancellationToken);
    }

    /// <summary>
    /// Loads every match and keeps the first; the budget test expects a second budget for the same
    /// category and period to be refused, so at most one is expected.
    /// </summary>
    public async Task<Budget?> GetByCategoryMonthYearAsync(int categoryId, int month, int year, CancellationToken cancellationToken = default)
    {
        var budgets = await QueryAsync(set => set.Where(b => b.CategoryId == categoryId && b.Month == month && b.Year == year), cancellationToken);
        return budgets.FirstOrDefault();
    }

    public Task<List<Budget>> GetAllWithCategoryAsync(CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Include(b => b.Category), cancellationToken);
    }

    public Task<List<Budget>> GetByMonthYearWithCategoryAsync(int month, int year, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Where(b => b.Month == month && b.Year == year).Include(b => b.Category), cancellationToken);
    }

    /// <summary>
    /// Every month of one year, without the category.
    /// </summary>
    public Task<List<Budget>> GetByYearAsync(int year, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Where(b => b.Year == year), cancellationToken);
    }
}
