/*
 * Manages monthly spending budgets, each tied to one category, month and year, and reports how
 * much of each budget has been spent. Create and update pass through the same checks in order: the
 * injected FluentValidation validator, then a check that the category exists, then a uniqueness
 * check on category plus period. Any failed check returns a Result failure before anything is
 * written. After a write, the budget is read back through GetByIdAsync, so every returned
 * BudgetDto comes from MapToDtoAsync, which totals that month's expense transactions on each call.
 */
using FluentValidation;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;

namespace HomeFinance.Core.Services;

public class BudgetService : IBudgetService
{
    private readonly IBudgetRepository _budgetRepository;
    private readonly ICategoryRepository _categoryRepository;
    /// <summary>
    /// Read only by MapToDtoAsync, to total the spending for each budget's month.
    /// </summary>
    private readonly ITransactionRepository _transactionRepository;
    private readonly IValidator<CreateBudgetDto> _createValidator;
    private readonly IValidator<UpdateBudgetDto> _updateValidator;

    public BudgetService(
        IBudgetRepository budgetRepository,
        ICategoryRepository categoryRepository,
        ITransactionRepository transactionRepository,
        IValidator<CreateBudgetDto> createValidator,
        IValidator<UpdateBudgetDto> updateValidator)
    {
        _budgetRepository = budgetRepository;
        _categoryRepository = categoryRepository;
        _transactionRepository = transactionRepository;
        _createValidator = createValidator;
        _updateValidator = updateValidator;
    }

    public async Task<Result<BudgetDto>> CreateAsync(CreateBudgetDto dto, CancellationToken cancellationToken = default)
    {
        var validation = await _createValidator.ValidateAsync(dto, cancellationToken);
        if (!validation.IsValid)
        {
            return Result<BudgetDto>.Failure(validation.Errors.Select(e => e.ErrorMessage));
        }

        var categoryExists = await _categoryRepository.AnyAsync(c => c.Id == dto.CategoryId, cancellationToken);
        if (!categoryExists)
        {
            return Result<BudgetDto>.Failure("Category does not exist");
        }

        // A category may hold only one budget per month and year, so any existing match blocks
        // creation.
        var existing = await _budgetRepository.GetByCategoryMonthYearAsync(dto.CategoryId, dto.Month, dto.Year, cancellationToken);
        if (existing != null)
        {
            return Result<BudgetDto>.Failure("Budget already exists for this category and period");
        }

        var budget = new Budget
        {
            CategoryId = dto.CategoryId,
            Amount = dto.Amount,
            Month = dto.Month,
            Year = dto.Year,
            CreatedAt = DateTime.UtcNow
        };

        // Reading the stored record back fills SpentAmount and the other derived fields.
        var created = await _budgetRepository.AddAsync(budget, cancellationToken);
        return await GetByIdAsync(created.Id, cancellationToken);
    }

    public async Task<Result<BudgetDto>> UpdateAsync(UpdateBudgetDto dto, CancellationToken cancellationToken = default)
    {
        var validation = await _updateValidator.ValidateAsync(dto, cancellationToken);
        if (!validation.IsValid)
        {
            return Result<BudgetDto>.Failure(validation.Errors.Select(e => e.ErrorMessage));
        }

        var budget = await _budgetRepository.GetByIdAsync(dto.Id, cancellationToken);
        if (budget == null)
        {
            return Result<BudgetDto>.Failure("Budget not found");
        }

        var categoryExists = await _categoryRepository.AnyAsync(c => c.Id == dto.CategoryId, cancellationToken);
        if (!categoryExists)
        {
            return Result<BudgetDto>.Failure("Category does not exist");
        }

        var existing = await _budgetRepository.GetByCategoryMonthYearAsync(dto.CategoryId, dto.Month, dto.Year, cancellationToken);
        // The match is ignored when it is this same budget, so saving without changing the period
        // succeeds. For example, with dto.Id 7 and a match with Id 7, the update proceeds.
        if (existing != null && existing.Id != dto.Id)
        {
            return Result<BudgetDto>.Failure("Budget already exists for this category and period");
        }

        // CreatedAt keeps its stored value; only these four fields are overwritten.
        budget.CategoryId = dto.CategoryId;
        budget.Amount = dto.Amount;
        budget.Month = dto.Month;
        budget.Year = dto.Year;

        await _budgetRepository.UpdateAsync(budget, cancellationToken);
        return await GetByIdAsync(budget.Id, cancellationToken);
    }

    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken = default)
    {
        var budget = await _budgetRepository.GetByIdAsync(id, cancellationToken);
        if (budget == null)
        {
            return Result.Failure("Budget not found");
        }

        await _budgetRepository.DeleteAsync(budget, cancellationToken);
        return Result.Success();
    }

    public async Task<Result<BudgetDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default)
    {
        var budget = await _budgetRepository.GetByIdAsync(id, cancellationToken);
        if (budget == null)
        {
            return Result<BudgetDto>.Failure("Budget not found");
        }

        return Result<BudgetDto>.Success(await MapToDtoAsync(budget, cancellationToken));
    }

    public async Task<Result<List<BudgetDto>>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        var budgets = await _budgetRepository.GetAllWithCategoryAsync(cancellationToken);
        var dtos = new List<BudgetDto>();

        // Budgets are mapped one after another, and each mapping reads a month of transactions, so
        // N budgets cause N transaction reads.
        foreach (var budget in budgets)
        {
            dtos.Add(await MapToDtoAsync(budget, cancellationToken));
        }

        return Result<List<BudgetDto>>.Success(dtos);
    }

    public async Task<Result<List<BudgetDto>>> GetByMonthYearAsync(int month, int year, CancellationToken cancellationToken = default)
    {
        var budgets = await _budgetRepository.GetByMonthYearWithCategoryAsync(month, year, cancellationToken);
        var dtos = new List<BudgetDto>();

        foreach (var budget in budgets)
        {
            dtos.Add(await MapToDtoAsync(budget, cancellationToken));
        }

        return Result<List<BudgetDto>>.Success(dtos);
    }

    public async Task<Result<List<BudgetDto>>> GetByYearAsync(int year, CancellationToken cancellationToken = default)
    {
        var budgets = await _budgetRepository.GetByYearAsync(year, cancellationToken);
        var dtos = new List<BudgetDto>();

        foreach (var budget in budgets)
        {
            dtos.Add(await MapToDtoAsync(budget, cancellationToken));
        }

        return Result<List<BudgetDto>>.Success(dtos);
    }

    /// <summary>
    /// Computes the spend figures on every call instead of storing them, so they reflect
    /// transactions as they are when read.
    /// </summary>
    private async Task<BudgetDto> MapToDtoAsync(Budget budget, CancellationToken cancellationToken = default)
    {
        // A Month outside 1 to 12 makes the DateTime constructor throw
        // ArgumentOutOfRangeException. For Month 4, the range runs from the 1st to the 30th.
        // endDate has a 00:00 time, so the repository's handling of that bound decides whether
        // later times on the last day count.
        var startDate = new DateTime(budget.Year, budget.Month, 1);
        var endDate = startDate.AddMonths(1).AddDays(-1);

        var transactions = await _transactionRepository.GetByDateRangeAsync(startDate, endDate, cancellationToken);
        // The month's transactions are filtered in memory to this budget's category and to
        // expenses only, so income in the same category never counts.
        var spentAmount = transactions
            .Where(t => t.CategoryId == budget.CategoryId && t.Type == TransactionType.Expense)
            .Sum(t => t.Amount);

        // Nothing clamps these values. Amount 500 with 125 spent gives 25 percent, and Amount 200
        // with 250 spent gives RemainingAmount -50 and PercentageUsed 125. An Amount of zero or
        // below yields 0 percent instead of dividing.
        var remainingAmount = budget.Amount - spentAmount;
        var percentageUsed = budget.Amount > 0 ? (spentAmount / budget.Amount) * 100 : 0;

        return new BudgetDto
        {
            Id = budget.Id,
            CategoryId = budget.CategoryId,
            CategoryName = budget.Category?.Name ?? string.Empty,
            CategoryColor = budget.Category?.Color ?? "#808080",
            Amount = budget.Amount,
            Month = budget.Month,
            Year = budget.Year,
            SpentAmount = spentAmount,
            RemainingAmount = remainingAmount,
            PercentageUsed = percentageUsed,
            CreatedAt = budget.CreatedAt
        };
    }
}
