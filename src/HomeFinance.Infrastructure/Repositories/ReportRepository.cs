/*
 * Report queries by type, by period and by recency, each shaped for the base query helper; reports
 * have no related data to include.
 */
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;
using HomeFinance.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Repositories;

public class ReportRepository : Repository<Report>, IReportRepository
{
    public ReportRepository(IDbContextFactory<HomeFinanceDbContext> contextFactory) : base(contextFactory)
    {
    }

    public async Task<IEnumerable<Report>> GetByTypeAsync(ReportType reportType, CancellationToken cancellationToken = default)
    {
        return await QueryAsync(set => set.Where(r => r.ReportType == reportType), cancellationToken);
    }

    /// <summary>
    /// Reports whose whole period lies inside the range; the range holds its whole end day.
    /// </summary>
    public async Task<IEnumerable<Report>> GetByDateRangeAsync(DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default)
    {
        var from = startDate.Date;
        // Example: for the range 1 to 31 March, from is 1 March 00:00 and to is 1 April 00:00, so
        // a report ending 31 March 23:59 matches and one starting 28 February does not.
        var to = endDate.Date.AddDays(1);
        return await QueryAsync(set => set.Where(r => r.StartDate >= from && r.EndDate < to), cancellationToken);
    }

    public async Task<IEnumerable<Report>> GetRecentAsync(int count, CancellationToken cancellationToken = default)
    {
        // Newest first; a count of 0 returns nothing.
        return await QueryAsync(set => set.OrderByDescending(r => r.GeneratedAt).Take(count), cancellationToken);
    }
}
