/*
 * Adds recurring-expense queries to the generic repository: the active ones, those due within a
 * given number of days, and one by id with its category loaded.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Models;

namespace HomeFinance.Core.Repositories
{
    public interface IRecurringExpenseRepository : IRepository<RecurringExpense>
    {
        Task<IEnumerable<RecurringExpense>> GetActiveAsync(CancellationToken cancellationToken = default);
        Task<IEnumerable<RecurringExpense>> GetDueSoonAsync(int daysAhead, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns null when no expense has that id.
        /// </summary>
        Task<RecurringExpense?> GetByIdWithCategoryAsync(int id, CancellationToken cancellationToken = default);
    }
}
