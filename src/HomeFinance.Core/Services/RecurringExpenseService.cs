/*
 * Manages recurring expenses and books their due occurrences as expense transactions. Create and
 * update first validate the DTO, then check that the category exists, then write through the
 * recurring-expense repository and re-read the row with its category, so both return what
 * GetByIdAsync returns. Reads turn entities into DTOs through MapToDto, and the list queries rely
 * on the repository to include the category. ProcessDueExpensesAsync is the only method here that
 * writes transactions; after a run, a second run on the same day finds nothing due, because every
 * processed expense has been moved past today.
 */
using FluentValidation;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;

namespace HomeFinance.Core.Services
{
    /// <summary>
    /// Service over recurring expenses; processing turns each occurrence that has fallen due into an
    /// Expense transaction.
    /// </summary>
    public class RecurringExpenseService : IRecurringExpenseService
    {
        /// <summary>
        /// Repositories and validators come in through the constructor; the service keeps no other
        /// state between calls.
        /// </summary>
        private readonly IRecurringExpenseRepository _recurringExpenseRepository;
        private readonly ICategoryRepository _categoryRepository;
        private readonly ITransactionRepository _transactionRepository;
        private readonly IValidator<CreateRecurringExpenseDto> _createValidator;
        private readonly IValidator<UpdateRecurringExpenseDto> _updateValidator;

        public RecurringExpenseService(
            IRecurringExpenseRepository recurringExpenseRepository,
            ICategoryRepository categoryRepository,
            ITransactionRepository transactionRepository,
            IValidator<CreateRecurringExpenseDto> createValidator,
            IValidator<UpdateRecurringExpenseDto> updateValidator)
        {
            _recurringExpenseRepository = recurringExpenseRepository;
            _categoryRepository = categoryRepository;
            _transactionRepository = transactionRepository;
            _createValidator = createValidator;
            _updateValidator = updateValidator;
        }

        /// <summary>
        /// Fails with every validator message at once, or with one message when no category has the
        /// id; on success it returns the stored expense as GetByIdAsync reads it.
        /// </summary>
        public async Task<Result<RecurringExpenseDto>> CreateAsync(
            CreateRecurringExpenseDto dto,
            CancellationToken cancellationToken = default)
        {
            var validationResult = await _createValidator.ValidateAsync(dto, cancellationToken);

            if (!validationResult.IsValid)
            {
                return Result<RecurringExpenseDto>.Failure(
                    validationResult.Errors.Select(e => e.ErrorMessage));
            }

            // Runs only after validation has passed, so an id of zero or below never reaches this
            // query.
            if (!await _categoryRepository.AnyAsync(c => c.Id == dto.CategoryId, cancellationToken))
            {
                return Result<RecurringExpenseDto>.Failure("Category does not exist");
            }

            // A new expense always starts active, because the create DTO has no flag for it.
            var expense = new RecurringExpense
            {
                Description = dto.Description,
                Amount = dto.Amount,
                CategoryId = dto.CategoryId,
                Frequency = dto.Frequency,
                NextDueDate = dto.NextDueDate,
                IsActive = true
            };

            // The Id of the returned entity is what the re-read below looks up.
            var created = await _recurringExpenseRepository.AddAsync(expense, cancellationToken);

            // Re-read with its category, so the DTO carries the category name.
            return await GetByIdAsync(created.Id, cancellationToken);
        }

        /// <summary>
        /// Loads through the with-category query so that CategoryName is filled; an unknown id
        /// gives a failure result, not null.
        /// </summary>
        public async Task<Result<RecurringExpenseDto>> GetByIdAsync(
            int id,
            CancellationToken cancellationToken = default)
        {
            var expense = await _recurringExpenseRepository.GetByIdWithCategoryAsync(id, cancellationToken);

            if (expense == null)
            {
                return Result<RecurringExpenseDto>.Failure("Recurring expense not found.");
            }

            return Result<RecurringExpenseDto>.Success(MapToDto(expense));
        }

        /// <summary>
        /// Never fails, and an empty store gives an empty sequence; the mapping runs each time the
        /// caller enumerates the result.
        /// </summary>
        public async Task<Result<IEnumerable<RecurringExpenseDto>>> GetAllAsync(
            CancellationToken cancellationToken = default)
        {
            var expenses = await _recurringExpenseRepository.GetAllAsync(cancellationToken);

            return Result<IEnumerable<RecurringExpenseDto>>.Success(expenses.Select(MapToDto));
        }

        public async Task<Result<IEnumerable<RecurringExpenseDto>>> GetActiveAsync(
            CancellationToken cancellationToken = default)
        {
            var expenses = await _recurringExpenseRepository.GetActiveAsync(cancellationToken);

            return Result<IEnumerable<RecurringExpenseDto>>.Success(expenses.Select(MapToDto));
        }

        /// <summary>
        /// daysAhead counts whole days after today: with 7 on a Monday, every active expense due up
        /// to and including the next Monday is returned, overdue ones included.
        /// </summary>
        public async Task<Result<IEnumerable<RecurringExpenseDto>>> GetDueSoonAsync(
            int daysAhead = 7,
            CancellationToken cancellationToken = default)
        {
            var expenses = await _recurringExpenseRepository.GetDueSoonAsync(daysAhead, cancellationToken);

            return Result<IEnumerable<RecurringExpenseDto>>.Success(expenses.Select(MapToDto));
        }

        /// <summary>
        /// Checks run in this order: input, then the expense's existence, then the category's, so
        /// bad input with an unknown id reports only the input errors.
        /// </summary>
        public async Task<Result<RecurringExpenseDto>> UpdateAsync(
            int id,
            UpdateRecurringExpenseDto dto,
            CancellationToken cancellationToken = default)
        {
            var validationResult = await _updateValidator.ValidateAsync(dto, cancellationToken);

            if (!validationResult.IsValid)
            {
                return Result<RecurringExpenseDto>.Failure(
                    validationResult.Errors.Select(e => e.ErrorMessage));
            }

            // Plain lookup without the category; the re-read at the end loads it for the result.
            var expense = await _recurringExpenseRepository.GetByIdAsync(id, cancellationToken);

            if (expense == null)
            {
                return Result<RecurringExpenseDto>.Failure("Recurring expense not found.");
            }

            if (!await _categoryRepository.AnyAsync(c => c.Id == dto.CategoryId, cancellationToken))
            {
                return Result<RecurringExpenseDto>.Failure("Category does not exist");
            }

            expense.Description = dto.Description;
            expense.Amount = dto.Amount;
            expense.CategoryId = dto.CategoryId;
            expense.Frequency = dto.Frequency;
            expense.NextDueDate = dto.NextDueDate;
            // Unlike creation, the caller sets IsActive here; false drops the expense from the
            // active and due lists, so processing skips it.
            expense.IsActive = dto.IsActive;

            await _recurringExpenseRepository.UpdateAsync(expense, cancellationToken);

            return await GetByIdAsync(id, cancellationToken);
        }

        public async Task<Result<bool>> DeleteAsync(
            int id,
            CancellationToken cancellationToken = default)
        {
            var expense = await _recurringExpenseRepository.GetByIdAsync(id, cancellationToken);

            if (expense == null)
            {
                return Result<bool>.Failure("Recurring expense not found.");
            }

            // Transactions already booked from this expense carry no link back to it, so they
            // remain.
            await _recurringExpenseRepository.DeleteAsync(expense, cancellationToken);

            return Result<bool>.Success(true);
        }

        /// <summary>
        /// An expense overdue by several periods gets one transaction for each of them, dated at
        /// its due date, and its next due date then lies after today.
        /// </summary>
        public async Task<Result<bool>> ProcessDueExpensesAsync(
            CancellationToken cancellationToken = default)
        {
            // Read once, so every expense in the run is compared with the same day even if the run
            // crosses midnight.
            var today = DateTime.Today;
            // Zero days ahead means due on or before today; the query also limits itself to active
            // expenses.
            var dueExpenses = await _recurringExpenseRepository.GetDueSoonAsync(0, cancellationToken);

            foreach (var expense in dueExpenses)
            {
                // Comparing dates drops the time of day, so an expense due today at 18:00 is
                // booked now. Example: monthly, due 2024-01-31, run on 2024-04-05, books Jan 31,
                // Feb 29 and Mar 29 and leaves Apr 29 as the next date, because AddMonths clamps
                // to the month's last day and the later dates keep the 29th.
                while (expense.NextDueDate.Date <= today)
                {
                    // Date keeps the due date, including its time of day, while CreatedAt records
                    // the booking moment in UTC.
                    await _transactionRepository.AddAsync(new Transaction
                    {
                        Type = TransactionType.Expense,
                        Amount = expense.Amount,
                        Description = expense.Description,
                        CategoryId = expense.CategoryId,
                        Date = expense.NextDueDate,
                        CreatedAt = DateTime.UtcNow
                    }, cancellationToken);

                    // Weekly adds seven days, which keeps the weekday; any frequency other than
                    // the three named advances by one year.
                    expense.NextDueDate = expense.Frequency switch
                    {
                        RecurringFrequency.Daily => expense.NextDueDate.AddDays(1),
                        RecurringFrequency.Weekly => expense.NextDueDate.AddDays(7),
                        RecurringFrequency.Monthly => expense.NextDueDate.AddMonths(1),
                        _ => expense.NextDueDate.AddYears(1)
                    };
                }

                // Saved once per expense, after its loop, with the advanced date.
                await _recurringExpenseRepository.UpdateAsync(expense, cancellationToken);
            }

            // Succeeds even when nothing was due.
            return Result<bool>.Success(true);
        }

        /// <summary>
        /// Category may not be loaded, as after the plain lookup; the name then becomes an empty
        /// string rather than null.
        /// </summary>
        private static RecurringExpenseDto MapToDto(RecurringExpense expense)
        {
            return new RecurringExpenseDto
            {
                Id = expense.Id,
                Description = expense.Description,
                Amount = expense.Amount,
                CategoryId = expense.CategoryId,
                CategoryName = expense.Category?.Name ?? string.Empty,
                Frequency = expense.Frequency,
                NextDueDate = expense.NextDueDate,
                IsActive = expense.IsActive
            };
        }
    }
}
