/*
 * Covers recurring expenses from creation through processing. A created item reads back with its
 * category name joined in. Bad amounts and unknown categories are refused. The due-soon window has
 * a boundary, overdue monthly items are caught up by writing transactions, and an update of a
 * missing id is refused. The CreateAsync helper fixes the description, category and monthly
 * frequency, so each test varies only the due date and amount.
 */
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;

namespace HomeFinance.Tests;

public class RecurringExpenseTests : IDisposable
{
    private readonly Store _store = new();

    public void Dispose() => _store.Dispose();

    private Task<HomeFinance.Core.Common.Result<RecurringExpenseDto>> CreateAsync(int categoryId, DateTime nextDueDate, decimal amount = 1500m) =>
        _store.RecurringExpenses.CreateAsync(new CreateRecurringExpenseDto
        {
            Description = "Czynsz", Amount = amount, CategoryId = categoryId, Frequency = RecurringFrequency.Monthly, NextDueDate = nextDueDate
        });

    [Fact]
    public async Task CreateThenGetCarriesTheCategoryName()
    {
        var created = await CreateAsync(await _store.AddCategoryAsync("Mieszkanie"), DateTime.Today.AddDays(3));

        var read = await _store.RecurringExpenses.GetByIdAsync(created.Data!.Id);

        Assert.Equal(("Czynsz", "Mieszkanie", true), (read.Data!.Description, read.Data.CategoryName, read.Data.IsActive));
    }

    [Fact]
    public async Task InvalidInputAndUnknownCategoryAreRefused()
    {
        var categoryId = await _store.AddCategoryAsync("Mieszkanie");

        var zero = await CreateAsync(categoryId, DateTime.Today, amount: 0m);
        // categoryId + 1 has no row, because each test starts with an empty database that holds
        // only the category above.
        var unknown = await CreateAsync(categoryId + 1, DateTime.Today);

        Assert.True(zero.IsFailure);
        Assert.NotEmpty(zero.Errors);
        Assert.Equal("Category does not exist", unknown.Error);
        Assert.Empty((await _store.RecurringExpenses.GetAllAsync()).Data!);
    }

    [Fact]
    public async Task DueSoonLooksSevenDaysAheadByDefault()
    {
        var categoryId = await _store.AddCategoryAsync("Mieszkanie");
        // Seven days and twenty hours ahead is still inside the default window, so the window runs
        // to the end of the seventh day. The item eight days out falls outside it.
        var inWeek = (await CreateAsync(categoryId, DateTime.Today.AddDays(7).AddHours(20))).Data!.Id;
        await CreateAsync(categoryId, DateTime.Today.AddDays(8));

        var dueSoon = await _store.RecurringExpenses.GetDueSoonAsync();

        Assert.Equal(inWeek, Assert.Single(dueSoon.Data!).Id);
    }

    [Fact]
    public async Task ProcessingAMonthlyExpenseOverdueByMonthsAddsOneTransactionPerMonth()
    {
        var categoryId = await _store.AddCategoryAsync("Mieszkanie");
        // The expense is three months overdue. Processing should write one transaction for the
        // first due date and one for each following month: firstDue, +1, +2 and +3 months, four in
        // all.
        var firstDue = DateTime.Today.AddMonths(-3);
        var id = (await CreateAsync(categoryId, firstDue)).Data!.Id;

        var processed = await _store.RecurringExpenses.ProcessDueExpensesAsync();

        Assert.True(processed.Data);
        var transactions = (await _store.Transactions.GetAllAsync()).Data!.OrderBy(t => t.Date).ToList();
        Assert.Equal(Enumerable.Range(0, 4).Select(i => firstDue.AddMonths(i)), transactions.Select(t => t.Date));
        Assert.All(transactions, t => Assert.Equal((TransactionType.Expense, 1500m, "Czynsz", "Mieszkanie"), (t.Type, t.Amount, t.Description, t.CategoryName)));
        // After catching up, the stored next due date must have moved past today.
        Assert.True((await _store.RecurringExpenses.GetByIdAsync(id)).Data!.NextDueDate > DateTime.Today);
    }

    [Fact]
    public async Task UpdateOfAMissingIdIsRefused()
    {
        // The category exists, so the refusal can only come from id 99 being absent.
        var result = await _store.RecurringExpenses.UpdateAsync(99, new UpdateRecurringExpenseDto
        {
            Description = "Czynsz", Amount = 1500m, CategoryId = await _store.AddCategoryAsync("Mieszkanie"), Frequency = RecurringFrequency.Monthly
        });

        Assert.Equal("Recurring expense not found.", result.Error);
    }
}
