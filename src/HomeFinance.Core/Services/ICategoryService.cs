/*
 * Category operations for callers above storage: create, update, delete, read and a seeding step,
 * all returning a Result so that failures come back as messages. Reads and writes work on DTOs.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;

namespace HomeFinance.Core.Services
{
    public interface ICategoryService
    {
        Task<Result<CategoryDto>> CreateAsync(CreateCategoryDto dto, CancellationToken cancellationToken = default);
        Task<Result<CategoryDto>> UpdateAsync(UpdateCategoryDto dto, CancellationToken cancellationToken = default);
        Task<Result> DeleteAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<CategoryDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default);
        Task<Result<List<CategoryDto>>> GetAllAsync(bool includeInactive = false, CancellationToken cancellationToken = default);
        /// <summary>
        /// Seeding returns only success or failure, with no data.
        /// </summary>
        Task<Result> SeedDefaultCategoriesAsync(CancellationToken cancellationToken = default);
    }
}
