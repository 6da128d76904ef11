/*
 * Adds transaction queries to the generic repository: by date range, by category, and a summed
 * amount per type over a period, plus list variants that also load each transaction's category.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Models;

namespace HomeFinance.Core.Repositories
{
    public interface ITransactionRepository : IRepository<Transaction>
    {
        /// <summary>
        /// Written as System.DateTime because this file imports no System namespace.
        /// </summary>
        Task<List<Transaction>> GetByDateRangeAsync(System.DateTime startDate, System.DateTime endDate, CancellationToken cancellationToken = default);
        Task<List<Transaction>> GetByCategoryIdAsync(int categoryId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns one decimal sum for the given type between the two dates.
        /// </summary>
        Task<decimal> GetTotalByTypeAsync(TransactionType type, System.DateTime startDate, System.DateTime endDate, CancellationToken cancellationToken = default);
        Task<List<Transaction>> GetAllWithCategoryAsync(CancellationToken cancellationToken = default);
        Task<List<Transaction>> GetByDateRangeWithCategoryAsync(System.DateTime startDate, System.DateTime endDate, CancellationToken cancellationToken = default);
    }
}
