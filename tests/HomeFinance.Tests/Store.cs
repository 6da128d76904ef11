/*
 * Wires the production services to their repositories over a SQLite file in a temporary folder, so
 * tests run against a real schema and real constraints. One IDbContextFactory serves every
 * repository. The category and transaction repositories are shared by the services that need them,
 * so all services see the same data. xUnit builds a new test class instance per test, so each test
 * gets its own empty database, which Dispose removes.
 */
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using HomeFinance.Core.Validators;
using HomeFinance.Infrastructure.Data;
using HomeFinance.Infrastructure.Repositories;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace HomeFinance.Tests;

/// <summary>
/// The real services over the real repositories, on a SQLite file in a temp folder of its own.
/// </summary>
public sealed class Store : IDisposable
{
    /// <summary>
    /// The folder is created per instance, so two Stores never share a database file.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("HomeFinanceTests").FullName;

    public Store()
    {
        var factory = new ServiceCollection()
            .AddDbContextFactory<HomeFinanceDbContext>(o => o.UseSqlite($"Data Source={Path.Combine(_folder, "HomeFinance.db")}"))
            .BuildServiceProvider()
            .GetRequiredService<IDbContextFactory<HomeFinanceDbContext>>();
        using (var context = factory.CreateDbContext())
        {
            // Builds the schema from the model before any service runs. This context is disposed
            // right away, and all later work goes through contexts made by the same factory.
            context.Database.EnsureCreated();
        }

        var categories = new CategoryRepository(factory);
        var transactions = new TransactionRepository(factory);
        Categories = new CategoryService(categories, new CreateCategoryDtoValidator(), new UpdateCategoryDtoValidator());
        Transactions = new TransactionService(transactions, categories, new CreateTransactionDtoValidator(), new UpdateTransactionDtoValidator());
        Budgets = new BudgetService(new BudgetRepository(factory), categories, transactions, new CreateBudgetDtoValidator(), new UpdateBudgetDtoValidator());
        Reports = new ReportService(new ReportRepository(factory), new CreateReportDtoValidator(), new UpdateReportDtoValidator());
        RecurringExpenses = new RecurringExpenseService(new RecurringExpenseRepository(factory), categories, transactions,
            new CreateRecurringExpenseDtoValidator(), new UpdateRecurringExpenseDtoValidator());
    }

    public ICategoryService Categories { get; }
    public ITransactionService Transactions { get; }
    public IBudgetService Budgets { get; }
    public IReportService Reports { get; }
    public IRecurringExpenseService RecurringExpenses { get; }

    public async Task<int> AddCategoryAsync(string name, TransactionType type = TransactionType.Expense)
    {
        // Callers pass only a name and type, and the colour is fixed.
        var result = await Categories.CreateAsync(new CreateCategoryDto { Name = name, Color = "#3498DB", Type = type });
        return result.Data!.Id;
    }

    public async Task<int> AddTransactionAsync(int categoryId, decimal amount, DateTime date, TransactionType type = TransactionType.Expense)
    {
        var result = await Transactions.CreateAsync(new CreateTransactionDto
        {
            Type = type, Amount = amount, Description = "Zakupy", CategoryId = categoryId, Date = date
        });
        return result.Data!.Id;
    }

    public void Dispose()
    {
        // Pooled SQLite connections can keep the database file open. Clearing the pools releases
        // it so the folder can be deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }
}
