/*
 * Tests the transaction service on its own database. A created transaction lists with its category
 * name. A zero amount or an unknown category is refused without storing anything. The remaining
 * tests cover date-range filtering, updates and deletes. Most data is added through the Store
 * helpers, with explicit DTOs only where a field under test must be set.
 */
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;

namespace HomeFinance.Tests;

public class TransactionTests : IDisposable
{
    private readonly Store _store = new();

    public void Dispose() => _store.Dispose();

    [Fact]
    public async Task CreateThenListShowsTheCategoryName()
    {
        var categoryId = await _store.AddCategoryAsync("Jedzenie");

        var created = await _store.Transactions.CreateAsync(new CreateTransactionDto
        {
            Type = TransactionType.Expense, Amount = 42.50m, Description = "Obiad", CategoryId = categoryId
        });
        var all = await _store.Transactions.GetAllAsync();

        Assert.True(created.IsSuccess);
        var listed = Assert.Single(all.Data!);
        Assert.Equal(("Obiad", 42.50m, "Jedzenie"), (listed.Description, listed.Amount, listed.CategoryName));
    }

    [Fact]
    public async Task ZeroAmountAndUnknownCategoryAreRefused()
    {
        var categoryId = await _store.AddCategoryAsync("Jedzenie");

        var zero = await _store.Transactions.CreateAsync(new CreateTransactionDto
        {
            Type = TransactionType.Expense, Amount = 0m, Description = "Obiad", CategoryId = categoryId
        });
        var unknown = await _store.Transactions.CreateAsync(new CreateTransactionDto
        {
            Type = TransactionType.Expense, Amount = 10m, Description = "Obiad", CategoryId = categoryId + 1
        });

        Assert.True(zero.IsFailure);
        Assert.NotEmpty(zero.Errors);
        // The unknown category yields exactly one message, and neither refused request leaves a
        // row behind.
        Assert.Equal(new[] { "Category does not exist" }, unknown.Errors);
        Assert.Empty((await _store.Transactions.GetAllAsync()).Data!);
    }

    [Fact]
    public async Task RangeHoldsATransactionLateOnItsEndDay()
    {
        var categoryId = await _store.AddCategoryAsync("Jedzenie");
        // Three transactions sit around the range 1–29 February 2024: 18:00 on the 29th, midnight
        // on 1 March, and 23:00 on 31 January.
        var lateOnEndDay = await _store.AddTransactionAsync(categoryId, 10m, new DateTime(2024, 2, 29, 18, 0, 0));
        await _store.AddTransactionAsync(categoryId, 20m, new DateTime(2024, 3, 1));
        await _store.AddTransactionAsync(categoryId, 30m, new DateTime(2024, 1, 31, 23, 0, 0));

        // The end date is given at midnight, yet the 18:00 transaction on that day is returned, so
        // the range covers the whole end day. The two transactions outside it are left out.
        var result = await _store.Transactions.GetByDateRangeAsync(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29));

        Assert.Equal(lateOnEndDay, Assert.Single(result.Data!).Id);
        Assert.Equal("Start date cannot be after end date",
            (await _store.Transactions.GetByDateRangeAsync(new DateTime(2024, 3, 1), new DateTime(2024, 2, 1))).Error);
    }

    [Fact]
    public async Task UpdateOverwritesTheStoredValues()
    {
        var categoryId = await _store.AddCategoryAsync("Pensja", TransactionType.Income);
        var id = await _store.AddTransactionAsync(categoryId, 10m, DateTime.Today);

        // Changes the amount from 10 to 5000, the description, and the type from the helper's
        // Expense to Income. The row is then read back to prove the values were saved, not only
        // echoed.
        var result = await _store.Transactions.UpdateAsync(new UpdateTransactionDto
        {
            Id = id, Type = TransactionType.Income, Amount = 5000m, Description = "Wypłata", CategoryId = categoryId, Date = DateTime.Today
        });

        Assert.True(result.IsSuccess);
        var stored = (await _store.Transactions.GetByIdAsync(id)).Data!;
        Assert.Equal((TransactionType.Income, 5000m, "Wypłata"), (stored.Type, stored.Amount, stored.Description));
    }

    [Fact]
    public async Task DeleteRemovesTheTransaction()
    {
        var id = await _store.AddTransactionAsync(await _store.AddCategoryAsync("Jedzenie"), 10m, DateTime.Today);

        Assert.True((await _store.Transactions.DeleteAsync(id)).IsSuccess);
        // Deleting the same id again fails with the not-found message, which shows the row is
        // gone.
        Assert.Equal("Transaction not found", (await _store.Transactions.DeleteAsync(id)).Error);
    }
}
