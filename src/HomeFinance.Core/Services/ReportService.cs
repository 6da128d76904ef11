/*
 * Creates, reads, updates and deletes reports, and each method hands back a Result in place of a
 * bare value. Create and update first run their validator and stop with all of its messages when
 * it fails. Lookups by id, updates and deletes fail with "Report not found." when the repository
 * returns null. Income, expense and balance are stored exactly as the caller sends them, and
 * nothing here computes them. Every success passes through MapToDto, so the DTO shape is set in
 * one place.
 */
using FluentValidation;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;
using HomeFinance.Core.Validators;

namespace HomeFinance.Core.Services
{
    public class ReportService : IReportService
    {
        private readonly IReportRepository _reportRepository;
        private readonly CreateReportDtoValidator _createValidator;
        private readonly UpdateReportDtoValidator _updateValidator;

        public ReportService(
            IReportRepository reportRepository,
            CreateReportDtoValidator createValidator,
            UpdateReportDtoValidator updateValidator)
        {
            _reportRepository = reportRepository;
            _createValidator = createValidator;
            _updateValidator = updateValidator;
        }

        public async Task<Result<ReportDto>> CreateAsync(
            CreateReportDto dto,
            CancellationToken cancellationToken = default)
        {
            // Validation runs before any repository call, so an invalid DTO never reaches storage.
            var validationResult = await _createValidator.ValidateAsync(dto, cancellationToken);

            if (!validationResult.IsValid)
            {
                // Every validator error message is returned, not just the first.
                return Result<ReportDto>.Failure(
                    validationResult.Errors.Select(e => e.ErrorMessage));
            }

            // GeneratedAt is stamped here in UTC and the caller cannot set it. Balance is copied
            // from the DTO rather than derived from the two totals.
            var report = new Report
            {
                ReportType = dto.ReportType,
                StartDate = dto.StartDate,
                EndDate = dto.EndDate,
                TotalIncome = dto.TotalIncome,
                TotalExpense = dto.TotalExpense,
                Balance = dto.Balance,
                GeneratedAt = DateTime.UtcNow
            };

            await _reportRepository.AddAsync(report, cancellationToken);

            // Maps the same instance that was passed to AddAsync, so the returned Id is whatever
            // value the repository left on it.
            return Result<ReportDto>.Success(MapToDto(report));
        }

        /// <summary>
        /// The value type is nullable, but a missing report yields a Failure, so a successful
        /// result never carries null.
        /// </summary>
        public async Task<Result<ReportDto?>> GetByIdAsync(
    int id,
    CancellationToken cancellationToken = default)
        {
            var report = await _reportRepository.GetByIdAsync(id, cancellationToken);

            if (report == null)
            {
                return Result<ReportDto?>.Failure("Report not found.");
            }

            return Result<ReportDto?>.Success(MapToDto(report));
        }

        public async Task<Result<IEnumerable<ReportDto>>> GetAllAsync(
            CancellationToken cancellationToken = default)
        {
            var reports = await _reportRepository.GetAllAsync(cancellationToken);

            // Select is deferred, so MapToDto runs only when the caller enumerates the sequence.
            return Result<IEnumerable<ReportDto>>.Success(
                reports.Select(MapToDto));
        }

        public async Task<Result<IEnumerable<ReportDto>>> GetByTypeAsync(
            ReportType reportType,
            CancellationToken cancellationToken = default)
        {
            var reports = await _reportRepository.GetByTypeAsync(reportType, cancellationToken);

            return Result<IEnumerable<ReportDto>>.Success(
                reports.Select(MapToDto));
        }

        public async Task<Result<IEnumerable<ReportDto>>> GetByDateRangeAsync(
            DateTime startDate,
            DateTime endDate,
            CancellationToken cancellationToken = default)
        {
            // Equal dates pass, so start and end on the same day is a valid one-day range. A start
            // one day after the end fails before any query.
            if (startDate > endDate)
            {
                return Result<IEnumerable<ReportDto>>.Failure(
                    "Start date must be less than or equal to end date.");
            }

            var reports = await _reportRepository.GetByDateRangeAsync(
                startDate,
                endDate,
                cancellationToken);

            return Result<IEnumerable<ReportDto>>.Success(
                reports.Select(MapToDto));
        }

        public async Task<Result<IEnumerable<ReportDto>>> GetRecentAsync(
            int count,
            CancellationToken cancellationToken = default)
        {
            // A count of 0 or any negative value is rejected, and a count of 1 is the smallest one
            // accepted.
            if (count <= 0)
            {
                return Result<IEnumerable<ReportDto>>.Failure(
                    "Count must be greater than 0.");
            }

            var reports = await _reportRepository.GetRecentAsync(count, cancellationToken);

            return Result<IEnumerable<ReportDto>>.Success(
                reports.Select(MapToDto));
        }

        public async Task<Result<ReportDto>> UpdateAsync(
            UpdateReportDto dto,
            CancellationToken cancellationToken = default)
        {
            var validationResult = await _updateValidator.ValidateAsync(dto, cancellationToken);

            if (!validationResult.IsValid)
            {
                return Result<ReportDto>.Failure(
                    validationResult.Errors.Select(e => e.ErrorMessage));
            }

            // The existence check comes after validation, so a DTO that is both invalid and
            // unknown reports the validation errors.
            var existingReport = await _reportRepository.GetByIdAsync(dto.Id, cancellationToken);

            if (existingReport == null)
            {
                return Result<ReportDto>.Failure("Report not found.");
            }

            // GeneratedAt is left untouched, so an update keeps the original generation time.
            existingReport.ReportType = dto.ReportType;
            existingReport.StartDate = dto.StartDate;
            existingReport.EndDate = dto.EndDate;
            existingReport.TotalIncome = dto.TotalIncome;
            existingReport.TotalExpense = dto.TotalExpense;
            existingReport.Balance = dto.Balance;

            await _reportRepository.UpdateAsync(existingReport, cancellationToken);

            return Result<ReportDto>.Success(MapToDto(existingReport));
        }

        public async Task<Result<bool>> DeleteAsync(
            int id,
            CancellationToken cancellationToken = default)
        {
            // The lookup comes first so that a missing id gives a failure result and a null entity
            // is never handed to DeleteAsync.
            var existingReport = await _reportRepository.GetByIdAsync(id, cancellationToken);

            if (existingReport == null)
            {
                return Result<bool>.Failure("Report not found.");
            }

            await _reportRepository.DeleteAsync(existingReport, cancellationToken);

            // On success the value is always true, and failures carry only the message.
            return Result<bool>.Success(true);
        }

        /// <summary>
        /// Copies each entity field one-to-one, including Id and GeneratedAt.
        /// </summary>
        private static ReportDto MapToDto(Report report)
        {
            return new ReportDto
            {
                Id = report.Id,
                ReportType = report.ReportType,
                StartDate = report.StartDate,
                EndDate = report.EndDate,
                TotalIncome = report.TotalIncome,
                TotalExpense = report.TotalExpense,
                Balance = report.Balance,
                GeneratedAt = report.GeneratedAt
            };
        }
    }
}
