/*
 * Entity Framework Core context with one set for each stored type; each set property calls Set on
 * every access, so the context holds no field for it.
 */
using HomeFinance.Core.Models;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Data;

/// <summary>
/// The SQLite store. A category that transactions, budgets or recurring expenses use cannot be
/// deleted: the store refuses it.
/// </summary>
public class HomeFinanceDbContext : DbContext
{
    public HomeFinanceDbContext(DbContextOptions<HomeFinanceDbContext> options) : base(options)
    {
    }

    public DbSet<Transaction> Transactions => Set<Transaction>();
    public DbSet<Category> Categories => Set<Category>();
    public DbSet<Budget> Budgets => Set<Budget>();
    public DbSet<Report> Reports => Set<Report>();
    public DbSet<RecurringExpense> RecurringExpenses => Set<RecurringExpense>();

    /// <summary>
    /// Each of the three relations is many-to-one, with no collection on Category, which is why
    /// WithMany takes no argument; Report has no category at all.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Transaction>().HasOne(t => t.Category).WithMany()
            .HasForeignKey(t => t.CategoryId).OnDelete(DeleteBehavior.Restrict);
        modelBuilder.Entity<Budget>().HasOne(b => b.Category).WithMany()
            .HasForeignKey(b => b.CategoryId).OnDelete(DeleteBehavior.Restrict);
        modelBuilder.Entity<RecurringExpense>().HasOne(r => r.Category).WithMany()
            .HasForeignKey(r => r.CategoryId).OnDelete(DeleteBehavior.Restrict);
    }
}
