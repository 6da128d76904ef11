/*
 * Rejects a new budget whose category id or amount is zero or below, or whose month lies outside 1
 * to 12.
 */
using FluentValidation;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Validators;

public class CreateBudgetDtoValidator : AbstractValidator<CreateBudgetDto>
{
    public CreateBudgetDtoValidator()
    {
        RuleFor(x => x.CategoryId).GreaterThan(0);
        RuleFor(x => x.Amount).GreaterThan(0);
        RuleFor(x => x.Month).InclusiveBetween(1, 12);
    }
}
