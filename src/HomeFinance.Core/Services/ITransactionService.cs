/*
 * Transaction operations for callers above storage: create, update, delete and read. Reads can
 * list all transactions, those in a date range, or those of one category. Each call returns a
 * Result wrapping DTOs, so failures come back as messages.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Services
{
    public interface ITransactionService
    {
        Task<Result<TransactionDto>> CreateAsync(CreateTransactionDto dto, CancellationToken cancellationToken = default);
        Task<Result<TransactionDto>> UpdateAsync(UpdateTransactionDto dto, CancellationToken cancellationToken = default);
        /// <summary>
        /// Delete returns the untyped Result because there is no value to hand back.
        /// </summary>
        Task<Result> DeleteAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<TransactionDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<List<TransactionDto>>> GetAllAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// Written as System.DateTime because this file imports no System namespace.
        /// </summary>
        Task<Result<List<TransactionDto>>> GetByDateRangeAsync(System.DateTime startDate, System.DateTime endDate, CancellationToken cancellationToken = default);
        Task<Result<List<TransactionDto>>> GetByCategoryAsync(int categoryId, CancellationToken cancellationToken = default);
    }
}
