using System.Linq.Expressions;
using HomeFinance.Core.Repositories;
using HomeFinance.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace HomeFinance.Infrastructure.Repositories;

/// <summary>
/// Every call works on a fresh context, so a save that the store refuses leaves nothing tracked
/// behind for later calls.
/// </summary>
public class Repository<T> : IRepository<T> where T : class
{
    protected readonly IDbContextFactory<HomeFinanceDbContext> ContextFactory;

    public Repository(IDbContextFactory<HomeFinanceDbContext> contextFactory)
    {
        ContextFactory = contextFactory;
    }

    public async Task<T?> GetByIdAsync(int id, CancellationToken cancellationToken = default)
    {
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        return await context.Set<T>().FindAsync([id], cancellationToken);
    }

    public virtual async Task<List<T>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        return await QueryAsync(set => set, cancellationToken);
    }

    public async Task<T> AddAsync(T entity, CancellationToken cancellationToken = default)
    {
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        context.Set<T>().Add(entity);
        await context.SaveChangesAsync(cancellationToken);
        return entity;
    }

    /// <summary>
    /// Saves this entity alone; a category loaded beside it is not written back.
    /// </summary>
    public async Task UpdateAsync(T entity, CancellationToken cancellationToken = default)
    {
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        context.Entry(entity).State = EntityState.Modified;
        await context.SaveChangesAsync(cancellationToken);
    }

    public async Task DeleteAsync(T entity, CancellationToken cancellationToken = default)
    {
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        context.Set<T>().Remove(entity);
        await context.SaveChangesAsync(cancellationToken);
    }

    public async Task<bool> AnyAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default)
    {
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        return await context.Set<T>().AnyAsync(predicate, cancellationToken);
    }

    /// <summary>
    /// Runs a query built on the entity set in a context of its own, without tracking.
    /// </summary>
    protected async Task<List<T>> QueryAsync(Func<IQueryable<T>, IQueryable<T>> query, CancellationToken cancellationToken)
    {
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        return await query(context.Set<T>().AsNoTracking()).ToListAsync(cancellationToken);
    }
}
