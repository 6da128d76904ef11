/*
 * Report operations for callers above storage: create, read, update and delete, and listings by
 * type, by date range or of the most recent reports. Each call returns a Result wrapping DTOs, so
 * failures come back as messages.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;

namespace HomeFinance.Core.Services
{
    public interface IReportService
    {
        Task<Result<ReportDto>> CreateAsync(CreateReportDto dto, CancellationToken cancellationToken = default);
        Task<Result<ReportDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<IEnumerable<ReportDto>>> GetAllAsync(CancellationToken cancellationToken = default);
        Task<Result<IEnumerable<ReportDto>>> GetByTypeAsync(ReportType reportType, CancellationToken cancellationToken = default);
        Task<Result<IEnumerable<ReportDto>>> GetByDateRangeAsync(DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default);
        Task<Result<IEnumerable<ReportDto>>> GetRecentAsync(int count, CancellationToken cancellationToken = default);
        /// <summary>
        /// Here the id travels inside the DTO, unlike the recurring-expense update.
        /// </summary>
        Task<Result<ReportDto>> UpdateAsync(UpdateReportDto dto, CancellationToken cancellationToken = default);
        /// <summary>
        /// Delete yields a Result&lt;bool&gt;, not the untyped Result that the budget, category and
        /// transaction services return.
        /// </summary>
        Task<Result<bool>> DeleteAsync(int id, CancellationToken cancellationToken = default);
    }
}
