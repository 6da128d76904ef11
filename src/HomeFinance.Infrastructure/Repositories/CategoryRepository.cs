/*
 * Category lookups by active flag, type and name, each passed to the base query helpers as a
 * filter.
 */
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;
using HomeFinance.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Repositories;

/// <summary>
/// Names are compared exactly, so "Food" and "food" are different names.
/// </summary>
public class CategoryRepository : Repository<Category>, ICategoryRepository
{
    public CategoryRepository(IDbContextFactory<HomeFinanceDbContext> contextFactory) : base(contextFactory)
    {
    }

    /// <summary>
    /// Inactive categories are left out of this list but stay stored.
    /// </summary>
    public Task<List<Category>> GetActiveAsync(CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Where(c => c.IsActive), cancellationToken);
    }

    public Task<List<Category>> GetByTypeAsync(TransactionType type, CancellationToken cancellationToken = default)
    {
        return QueryAsync(set => set.Where(c => c.Type == type), cancellationToken);
    }

    public Task<bool> ExistsByNameAsync(string name, CancellationToken cancellationToken = default)
    {
        return AnyAsync(c => c.Name == name, cancellationToken);
    }

    /// <summary>
    /// For renames: the edited category itself is skipped, so keeping its own name is not a clash.
    /// Example: category 3 is named Food, and a call with "Food" and 3 returns false unless another
    /// row has that name.
    /// </summary>
    public Task<bool> ExistsByNameExceptIdAsync(string name, int exceptId, CancellationToken cancellationToken = default)
    {
        return AnyAsync(c => c.Name == name && c.Id != exceptId, cancellationToken);
    }
}
