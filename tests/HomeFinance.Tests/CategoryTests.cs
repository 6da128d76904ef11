/*
 * Checks the category service against a fresh SQLite database for each test. Seeding is idempotent
 * and names must stay unique. An update may keep the category's own name. Deleting removes the row
 * unless a transaction still points at it.
 */
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Tests;

public class CategoryTests : IDisposable
{
    private readonly Store _store = new();

    public void Dispose() => _store.Dispose();

    [Fact]
    public async Task SeedAddsTheDefaultsOnlyOnce()
    {
        // Seeding twice must leave the same 15 rows as seeding once, so the second call adds
        // nothing.
        await _store.Categories.SeedDefaultCategoriesAsync();
        await _store.Categories.SeedDefaultCategoriesAsync();

        var all = await _store.Categories.GetAllAsync(includeInactive: true);
        Assert.Equal(15, all.Data!.Count);
    }

    [Fact]
    public async Task CreateThenDuplicateNameIsRefusedWithItsMessageInErrors()
    {
        var created = await _store.Categories.CreateAsync(new CreateCategoryDto { Name = "Czynsz", Color = "#000000", Type = TransactionType.Expense });
        // The second request uses the same name with another colour, so the refusal comes from the
        // name alone, and its single message lands in Errors.
        var duplicate = await _store.Categories.CreateAsync(new CreateCategoryDto { Name = "Czynsz", Color = "#FFFFFF", Type = TransactionType.Expense });

        Assert.True(created.IsSuccess);
        Assert.Equal("Czynsz", created.Data!.Name);
        Assert.True(duplicate.IsFailure);
        Assert.Equal(new[] { "Category with this name already exists" }, duplicate.Errors);
    }

    [Fact]
    public async Task UpdateKeepingItsOwnNameSucceeds()
    {
        var id = await _store.AddCategoryAsync("Czynsz");

        // Id and name match the stored row, so the uniqueness check must not count the category
        // against itself.
        var result = await _store.Categories.UpdateAsync(new UpdateCategoryDto { Id = id, Name = "Czynsz", Color = "#FF0000", Type = TransactionType.Expense, IsActive = true });

        Assert.True(result.IsSuccess);
        Assert.Equal("#FF0000", (await _store.Categories.GetByIdAsync(id)).Data!.Color);
    }

    [Fact]
    public async Task DeleteRemovesTheCategory()
    {
        var id = await _store.AddCategoryAsync("Czynsz");

        Assert.True((await _store.Categories.DeleteAsync(id)).IsSuccess);
        Assert.Equal("Category not found", (await _store.Categories.GetByIdAsync(id)).Error);
    }

    [Fact]
    public async Task DeleteIsRefusedWhileATransactionUsesTheCategoryAndLaterSavesStillWork()
    {
        var id = await _store.AddCategoryAsync("Czynsz");
        await _store.AddTransactionAsync(id, 100m, DateTime.Today);

        // The transaction added above still references the category, so the database rejects the
        // delete, and the exception escapes the service instead of becoming a failed result.
        await Assert.ThrowsAsync<DbUpdateException>(() => _store.Categories.DeleteAsync(id));

        // A failed delete must not spoil later work: the row is still there and a new save goes
        // through.
        Assert.True((await _store.Categories.GetByIdAsync(id)).IsSuccess);
        Assert.True((await _store.Categories.CreateAsync(new CreateCategoryDto { Name = "Media", Color = "#000000", Type = TransactionType.Expense })).IsSuccess);
    }
}
