/*
 * Requires a non-empty name and a Type that is a defined TransactionType value.
 */
using FluentValidation;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Validators;

public class CreateCategoryDtoValidator : AbstractValidator<CreateCategoryDto>
{
    public CreateCategoryDtoValidator()
    {
        RuleFor(x => x.Name).NotEmpty();
        RuleFor(x => x.Type).IsInEnum();
    }
}
