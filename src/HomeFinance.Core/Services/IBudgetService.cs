/*
 * Budget operations for callers above storage: create, update, delete and read, all returning a
 * Result so that failures come back as messages instead of values. Reads work on DTOs and can list
 * all budgets, the budgets of one month and year, or those of one year.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Services
{
    public interface IBudgetService
    {
        Task<Result<BudgetDto>> CreateAsync(CreateBudgetDto dto, CancellationToken cancellationToken = default);
        Task<Result<BudgetDto>> UpdateAsync(UpdateBudgetDto dto, CancellationToken cancellationToken = default);
        /// <summary>
        /// Delete returns the untyped Result because there is no value to hand back.
        /// </summary>
        Task<Result> DeleteAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<BudgetDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<List<BudgetDto>>> GetAllAsync(CancellationToken cancellationToken = default);
        Task<Result<List<BudgetDto>>> GetByMonthYearAsync(int month, int year, CancellationToken cancellationToken = default);
        Task<Result<List<BudgetDto>>> GetByYearAsync(int year, CancellationToken cancellationToken = default);
    }
}
