/*
 * Exercises saved reports. A stored report round-trips its totals, and the recent list comes
 * newest first with a count limit. A start after the end is refused, and a second delete of the
 * same id fails.
 */
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;

namespace HomeFinance.Tests;

public class ReportTests : IDisposable
{
    private readonly Store _store = new();

    public void Dispose() => _store.Dispose();

    /// <summary>
    /// Totals are fixed, with the balance equal to income minus expense (5000 - 3200 = 1800), so
    /// tests vary only the period.
    /// </summary>
    private Task<HomeFinance.Core.Common.Result<ReportDto>> SaveAsync(DateTime start, DateTime end) =>
        _store.Reports.CreateAsync(new CreateReportDto
        {
            ReportType = ReportType.Monthly, StartDate = start, EndDate = end, TotalIncome = 5000m, TotalExpense = 3200m, Balance = 1800m
        });

    [Fact]
    public async Task SaveStoresTheReport()
    {
        var saved = await SaveAsync(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29));

        var read = await _store.Reports.GetByIdAsync(saved.Data!.Id);
        Assert.Equal((new DateTime(2024, 2, 29), 1800m), (read.Data!.EndDate, read.Data.Balance));
    }

    [Fact]
    public async Task RecentComesNewestFirstAndCappedAtCount()
    {
        var ids = new List<int>();
        for (var month = 1; month <= 3; month++)
        {
            ids.Add((await SaveAsync(new DateTime(2024, month, 1), new DateTime(2024, month, 28))).Data!.Id);
        }

        var recent = await _store.Reports.GetRecentAsync(2);

        // There are three saves, each later in both time and id. Asking for two returns the last
        // one and then the middle one, and a count of 0 is an error, not an empty list.
        Assert.Equal(new[] { ids[2], ids[1] }, recent.Data!.Select(r => r.Id));
        Assert.Equal("Count must be greater than 0.", (await _store.Reports.GetRecentAsync(0)).Error);
    }

    [Fact]
    public async Task StartAfterEndIsRefused()
    {
        var result = await SaveAsync(new DateTime(2024, 3, 1), new DateTime(2024, 2, 1));

        Assert.True(result.IsFailure);
        Assert.Empty((await _store.Reports.GetAllAsync()).Data!);
    }

    [Fact]
    public async Task DeleteRemovesTheReport()
    {
        var id = (await SaveAsync(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29))).Data!.Id;

        Assert.True((await _store.Reports.DeleteAsync(id)).Data);
        Assert.Equal("Report not found.", (await _store.Reports.DeleteAsync(id)).Error);
    }
}
