/*
 * Adds report queries to the generic repository: by report type, by date range, and the most
 * recent ones.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Models;

namespace HomeFinance.Core.Repositories
{
    public interface IReportRepository : IRepository<Report>
    {
        Task<IEnumerable<Report>> GetByTypeAsync(ReportType reportType, CancellationToken cancellationToken = default);
        Task<IEnumerable<Report>> GetByDateRangeAsync(DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default);
        /// <summary>
        /// The count argument caps how many reports are returned.
        /// </summary>
        Task<IEnumerable<Report>> GetRecentAsync(int count, CancellationToken cancellationToken = default);
    }
}
