/*
 * Requires a defined type, an amount above zero, a description and a positive category id, so
 * amounts are positive even for expenses.
 */
using FluentValidation;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Validators;

public class CreateTransactionDtoValidator : AbstractValidator<CreateTransactionDto>
{
    public CreateTransactionDtoValidator()
    {
        RuleFor(x => x.Type).IsInEnum();
        RuleFor(x => x.Amount).GreaterThan(0);
        RuleFor(x => x.Description).NotEmpty();
        RuleFor(x => x.CategoryId).GreaterThan(0);
    }
}
