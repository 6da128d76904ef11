/*
 * Adds budget queries to the generic repository: by month and year, by year alone, and by category
 * within a month, plus list variants that also load each budget's category.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Models;

namespace HomeFinance.Core.Repositories
{
    public interface IBudgetRepository : IRepository<Budget>
    {
        Task<List<Budget>> GetByMonthYearAsync(int month, int year, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns null when no budget matches that category, month and year.
        /// </summary>
        Task<Budget?> GetByCategoryMonthYearAsync(int categoryId, int month, int year, CancellationToken cancellationToken = default);
        Task<List<Budget>> GetAllWithCategoryAsync(CancellationToken cancellationToken = default);
        Task<List<Budget>> GetByMonthYearWithCategoryAsync(int month, int year, CancellationToken cancellationToken = default);
        Task<List<Budget>> GetByYearAsync(int year, CancellationToken cancellationToken = default);
    }
}
