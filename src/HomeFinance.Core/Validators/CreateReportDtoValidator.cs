/*
 * Requires a defined report type and a period whose start is not after its end; equal dates pass.
 */
using FluentValidation;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Validators;

public class CreateReportDtoValidator : AbstractValidator<CreateReportDto>
{
    public CreateReportDtoValidator()
    {
        RuleFor(x => x.ReportType).IsInEnum();
        RuleFor(x => x.StartDate).LessThanOrEqualTo(x => x.EndDate);
    }
}
