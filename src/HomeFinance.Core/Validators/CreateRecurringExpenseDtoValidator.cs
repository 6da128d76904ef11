/*
 * Requires a description, a positive amount and category id, and a defined frequency; a past due
 * date passes, and processing then books each missed occurrence.
 */
using FluentValidation;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Validators;

public class CreateRecurringExpenseDtoValidator : AbstractValidator<CreateRecurringExpenseDto>
{
    public CreateRecurringExpenseDtoValidator()
    {
        RuleFor(x => x.Description).NotEmpty();
        RuleFor(x => x.Amount).GreaterThan(0);
        RuleFor(x => x.CategoryId).GreaterThan(0);
        RuleFor(x => x.Frequency).IsInEnum();
    }
}
