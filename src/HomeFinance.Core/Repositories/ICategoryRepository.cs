/*
 * Adds category queries to the generic repository: an active-only list, a list per transaction
 * type, and checks for whether a name is taken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Models;

namespace HomeFinance.Core.Repositories
{
    public interface ICategoryRepository : IRepository<Category>
    {
        Task<List<Category>> GetActiveAsync(CancellationToken cancellationToken = default);
        Task<List<Category>> GetByTypeAsync(TransactionType type, CancellationToken cancellationToken = default);
        Task<bool> ExistsByNameAsync(string name, CancellationToken cancellationToken = default);
        /// <summary>
        /// Works like ExistsByNameAsync but skips the category whose id is exceptId.
        /// </summary>
        Task<bool> ExistsByNameExceptIdAsync(string name, int exceptId, CancellationToken cancellationToken = default);
    }
}
