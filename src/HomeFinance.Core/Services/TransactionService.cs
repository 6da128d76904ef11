/*
 * Manages transactions and wraps each outcome in a Result. Each write runs the injected validator,
 * then checks that the referenced category exists, before building or changing the entity. Updates
 * and deletes also require the transaction to exist. After a create or an update, the service
 * reloads the record through GetByIdAsync, so the returned DTO reflects what the repository
 * returns rather than the in-memory object. MapToDto fills in fallback category values when the
 * entity's Category is null.
 */
using FluentValidation;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;

namespace HomeFinance.Core.Services;

public class TransactionService : ITransactionService
{
    private readonly ITransactionRepository _transactionRepository;
    private readonly ICategoryRepository _categoryRepository;

    private readonly IValidator<CreateTransactionDto> _createValidator;
    private readonly IValidator<UpdateTransactionDto> _updateValidator;

    public TransactionService(
        ITransactionRepository transactionRepository,
        ICategoryRepository categoryRepository,
        IValidator<CreateTransactionDto> createValidator,
        IValidator<UpdateTransactionDto> updateValidator)
    {
        _transactionRepository = transactionRepository;
        _categoryRepository = categoryRepository;
        _createValidator = createValidator;
        _updateValidator = updateValidator;
    }

    public async Task<Result<TransactionDto>> CreateAsync(
        CreateTransactionDto dto,
        CancellationToken cancellationToken = default)
    {
        // Validation runs first, so a malformed DTO triggers no repository queries.
        var validationResult = await _createValidator.ValidateAsync(dto, cancellationToken);
        if (!validationResult.IsValid)
        {
            return Result<TransactionDto>.Failure(
                validationResult.Errors.Select(e => e.ErrorMessage));
        }

        // The category must already exist. The AnyAsync predicate only tests for presence and
        // loads nothing.
        var categoryExists = await _categoryRepository.AnyAsync(c => c.Id == dto.CategoryId, cancellationToken);
        if (!categoryExists)
        {
            return Result<TransactionDto>.Failure("Category does not exist");
        }

        // CreatedAt is stamped here in UTC, and UpdatedAt is left unset on a new transaction.
        var transaction = new Transaction
        {
            Type = dto.Type,
            Amount = dto.Amount,
            Description = dto.Description,
            CategoryId = dto.CategoryId,
            Date = dto.Date,
            CreatedAt = DateTime.UtcNow,
            AttachmentPath = dto.AttachmentPath
        };

        var createdTransaction = await _transactionRepository.AddAsync(transaction, cancellationToken);

        // Returns the reloaded record. If the reload finds nothing, the caller gets "Transaction
        // not found" even though AddAsync has already run.
        return await GetByIdAsync(createdTransaction.Id, cancellationToken);
    }

    public async Task<Result<TransactionDto>> UpdateAsync(
        UpdateTransactionDto dto,
        CancellationToken cancellationToken = default)
    {
        var validationResult = await _updateValidator.ValidateAsync(dto, cancellationToken);
        if (!validationResult.IsValid)
        {
            return Result<TransactionDto>.Failure(validationResult.Errors.Select(e => e.ErrorMessage));
        }

        // The order is validation, then transaction existence, then category existence, and the
        // first failure stops the method.
        var transaction = await _transactionRepository.GetByIdAsync(dto.Id, cancellationToken);
        if (transaction == null)
        {
            return Result<TransactionDto>.Failure("Transaction not found");
        }

        var categoryExists = await _categoryRepository.AnyAsync(c => c.Id == dto.CategoryId, cancellationToken);
        if (!categoryExists)
        {
            return Result<TransactionDto>.Failure("Category does not exist");
        }

        // Every editable field is overwritten. For example, a DTO whose AttachmentPath is null
        // clears a stored path. CreatedAt is not touched.
        transaction.Type = dto.Type;
        transaction.Amount = dto.Amount;
        transaction.Description = dto.Description;
        transaction.CategoryId = dto.CategoryId;
        transaction.Date = dto.Date;
        transaction.AttachmentPath = dto.AttachmentPath;
        // UpdatedAt is stamped only on this path, in UTC.
        transaction.UpdatedAt = DateTime.UtcNow;

        await _transactionRepository.UpdateAsync(transaction, cancellationToken);

        return await GetByIdAsync(transaction.Id, cancellationToken);
    }

    /// <summary>
    /// Uses the non-generic Result because a delete has no value to return.
    /// </summary>
    public async Task<Result> DeleteAsync(
        int id,
        CancellationToken cancellationToken = default)
    {
        var transaction = await _transactionRepository.GetByIdAsync(id, cancellationToken);

        if (transaction == null)
        {
            return Result.Failure("Transaction not found");
        }

        await _transactionRepository.DeleteAsync(transaction, cancellationToken);

        return Result.Success();
    }

    public async Task<Result<TransactionDto?>> GetByIdAsync(
        int id,
        CancellationToken cancellationToken = default)
    {
        // Uses the plain repository lookup. If the entity comes back without its Category, the DTO
        // gets the fallback name and colour.
        var transaction = await _transactionRepository.GetByIdAsync(id, cancellationToken);
        if (transaction == null)
        {
            return Result<TransactionDto?>.Failure("Transaction not found");
        }

        return Result<TransactionDto?>.Success(MapToDto(transaction));
    }

    public async Task<Result<List<TransactionDto>>> GetAllAsync(
        CancellationToken cancellationToken = default)
    {
        var transactions = await _transactionRepository.GetAllWithCategoryAsync(cancellationToken);
        // ToList materialises the mapping immediately, so enumerating the result does no further
        // work.
        return Result<List<TransactionDto>>.Success(transactions.Select(MapToDto).ToList());
    }

    public async Task<Result<List<TransactionDto>>> GetByDateRangeAsync(
        DateTime startDate,
        DateTime endDate,
        CancellationToken cancellationToken = default)
    {
        // Equal start and end dates are allowed, and only a start after the end is rejected.
        if (startDate > endDate)
        {
            return Result<List<TransactionDto>>.Failure("Start date cannot be after end date");
        }
        var transactions = await _transactionRepository.GetByDateRangeWithCategoryAsync(startDate, endDate, cancellationToken);

        return Result<List<TransactionDto>>.Success(transactions.Select(MapToDto).ToList());
    }

    public async Task<Result<List<TransactionDto>>> GetByCategoryAsync(
        int categoryId,
        CancellationToken cancellationToken = default)
    {
        // An unknown category gives a failure, while an existing category with no transactions
        // gives a success with an empty list.
        var categoryExists = await _categoryRepository.AnyAsync(c => c.Id == categoryId, cancellationToken);
        if (!categoryExists)
        {
            return Result<List<TransactionDto>>.Failure("Category does not exist");
        }

        var transactions = await _transactionRepository.GetByCategoryIdAsync(categoryId, cancellationToken);
        return Result<List<TransactionDto>>.Success(transactions.Select(MapToDto).ToList());
    }

    /// <summary>
    /// A null Category maps to an empty name and the colour "#000000". CreatedAt and UpdatedAt are
    /// not copied into the DTO.
    /// </summary>
    private static TransactionDto MapToDto(Transaction transaction)
    => new()
    {
        Id = transaction.Id,
        Type = transaction.Type,
        Amount = transaction.Amount,
        Description = transaction.Description,
        CategoryId = transaction.CategoryId,
        CategoryName = transaction.Category?.Name ?? string.Empty,
        CategoryColor = transaction.Category?.Color ?? "#000000",
        Date = transaction.Date,
        AttachmentPath = transaction.AttachmentPath
    };
}
