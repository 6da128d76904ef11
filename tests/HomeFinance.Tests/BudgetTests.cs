/*
 * Tests budget creation and listing; each test gets its own Store, because xUnit creates the class
 * anew for every test and disposes it afterwards.
 */
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;

namespace HomeFinance.Tests;

public class BudgetTests : IDisposable
{
    private readonly Store _store = new();

    public void Dispose() => _store.Dispose();

    /// <summary>
    /// Only expenses in the budget's category and month count: the leap-day evening expense is in,
    /// while the income, the other category and the 1 March expense are out, so 100 of 500 is
    /// spent, 400 remains and 20 percent is used.
    /// </summary>
    [Fact]
    public async Task SpentCountsOnlyExpensesOfThatCategoryAndMonth()
    {
        var food = await _store.AddCategoryAsync("Jedzenie");
        var transport = await _store.AddCategoryAsync("Transport");
        await _store.AddTransactionAsync(food, 100m, new DateTime(2024, 2, 29, 18, 0, 0));
        await _store.AddTransactionAsync(food, 50m, new DateTime(2024, 2, 10), TransactionType.Income);
        await _store.AddTransactionAsync(transport, 30m, new DateTime(2024, 2, 10));
        await _store.AddTransactionAsync(food, 70m, new DateTime(2024, 3, 1));

        var created = await _store.Budgets.CreateAsync(new CreateBudgetDto { CategoryId = food, Amount = 500m, Month = 2, Year = 2024 });
        var listed = Assert.Single((await _store.Budgets.GetByMonthYearAsync(2, 2024)).Data!);

        Assert.True(created.IsSuccess);
        Assert.Equal((100m, 400m, 20m, "Jedzenie"), (listed.SpentAmount, listed.RemainingAmount, listed.PercentageUsed, listed.CategoryName));
    }

    [Fact]
    public async Task DuplicatePeriodAndMonth13AreRefused()
    {
        var food = await _store.AddCategoryAsync("Jedzenie");
        await _store.Budgets.CreateAsync(new CreateBudgetDto { CategoryId = food, Amount = 500m, Month = 2, Year = 2024 });

        // Same category, month and year as the first budget with a different amount, so the
        // refusal depends on the period, not on the amount.
        var duplicate = await _store.Budgets.CreateAsync(new CreateBudgetDto { CategoryId = food, Amount = 300m, Month = 2, Year = 2024 });
        // Month 13 fails validation; the test checks only that it fails, not its message.
        var month13 = await _store.Budgets.CreateAsync(new CreateBudgetDto { CategoryId = food, Amount = 300m, Month = 13, Year = 2024 });

        Assert.Equal(new[] { "Budget already exists for this category and period" }, duplicate.Errors);
        Assert.True(month13.IsFailure);
        // Neither refused budget was stored.
        Assert.Single((await _store.Budgets.GetAllAsync()).Data!);
    }
}
