/*
 * Recurring-expense operations for callers above storage: create, read, update and delete,
 * listings of active and soon-due expenses, and a step that processes the due ones. Each call
 * returns a Result, so failures come back as messages.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Services
{
    public interface IRecurringExpenseService
    {
        Task<Result<RecurringExpenseDto>> CreateAsync(CreateRecurringExpenseDto dto, CancellationToken cancellationToken = default);
        Task<Result<RecurringExpenseDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<IEnumerable<RecurringExpenseDto>>> GetAllAsync(CancellationToken cancellationToken = default);
        Task<Result<IEnumerable<RecurringExpenseDto>>> GetActiveAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// When the caller gives no value, daysAhead is 7.
        /// </summary>
        Task<Result<IEnumerable<RecurringExpenseDto>>> GetDueSoonAsync(int daysAhead = 7, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike the other update methods, this one takes the id as a separate argument next to
        /// the DTO.
        /// </summary>
        Task<Result<RecurringExpenseDto>> UpdateAsync(int id, UpdateRecurringExpenseDto dto, CancellationToken cancellationToken = default);
        Task<Result<bool>> DeleteAsync(int id, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a Result&lt;bool&gt; rather than the untyped Result.
        /// </summary>
        Task<Result<bool>> ProcessDueExpensesAsync(CancellationToken cancellationToken = default);
    }
}
