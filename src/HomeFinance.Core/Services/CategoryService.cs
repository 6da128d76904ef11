/*
 * Creates, edits, lists, deletes and seeds transaction categories, each marked as Expense or
 * Income and as active or inactive. Create and update first validate input with FluentValidation,
 * then enforce unique names through repository checks before writing. Every successful result is
 * turned into a CategoryDto by the static MapToDto. Seeding inserts a fixed starter set, but only
 * when the repository returns no categories at all.
 */
using FluentValidation;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Repositories;

namespace HomeFinance.Core.Services;

public class CategoryService : ICategoryService
{
    private readonly ICategoryRepository _categoryRepository;
    private readonly IValidator<CreateCategoryDto> _createValidator;
    private readonly IValidator<UpdateCategoryDto> _updateValidator;

    public CategoryService(
        ICategoryRepository categoryRepository,
        IValidator<CreateCategoryDto> createValidator,
        IValidator<UpdateCategoryDto> updateValidator)
    {
        _categoryRepository = categoryRepository;
        _createValidator = createValidator;
        _updateValidator = updateValidator;
    }

    public async Task<Result<CategoryDto>> CreateAsync(CreateCategoryDto dto, CancellationToken cancellationToken = default)
    {
        // All validator messages are returned together in one failure, and the name check does not
        // run.
        var validation = await _createValidator.ValidateAsync(dto, cancellationToken);
        if (!validation.IsValid)
        {
            return Result<CategoryDto>.Failure(validation.Errors.Select(e => e.ErrorMessage));
        }

        // Duplicate names are refused; how names are compared, for example whether case matters,
        // is decided by the repository.
        var exists = await _categoryRepository.ExistsByNameAsync(dto.Name, cancellationToken);
        if (exists)
        {
            return Result<CategoryDto>.Failure("Category with this name already exists");
        }

        // A new category always starts active; Description, Color, Icon and Type are copied
        // straight from the input.
        var category = new Category
        {
            Name = dto.Name,
            Description = dto.Description,
            Color = dto.Color,
            Icon = dto.Icon,
            Type = dto.Type,
            IsActive = true,
            CreatedAt = DateTime.UtcNow
        };

        var created = await _categoryRepository.AddAsync(category, cancellationToken);
        // The DTO is mapped from the object AddAsync returns, not from the one built above.
        return Result<CategoryDto>.Success(MapToDto(created));
    }

    public async Task<Result<CategoryDto>> UpdateAsync(UpdateCategoryDto dto, CancellationToken cancellationToken = default)
    {
        var validation = await _updateValidator.ValidateAsync(dto, cancellationToken);
        if (!validation.IsValid)
        {
            return Result<CategoryDto>.Failure(validation.Errors.Select(e => e.ErrorMessage));
        }

        var category = await _categoryRepository.GetByIdAsync(dto.Id, cancellationToken);
        if (category == null)
        {
            return Result<CategoryDto>.Failure("Category not found");
        }

        // Excluding this category's own Id lets an update keep its current name while still
        // refusing a name held by any other category.
        var nameExists = await _categoryRepository.ExistsByNameExceptIdAsync(dto.Name, dto.Id, cancellationToken);
        if (nameExists)
        {
            return Result<CategoryDto>.Failure("Category with this name already exists");
        }

        category.Name = dto.Name;
        category.Description = dto.Description;
        category.Color = dto.Color;
        category.Icon = dto.Icon;
        // Unlike create, update can change IsActive, which hides a category from the default
        // GetAllAsync listing without deleting it.
        category.IsActive = dto.IsActive;
        category.Type = dto.Type;

        await _categoryRepository.UpdateAsync(category, cancellationToken);
        return Result<CategoryDto>.Success(MapToDto(category));
    }

    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken = default)
    {
        // The category is looked up first, so an unknown id returns a failure instead of reaching
        // the repository's delete.
        var category = await _categoryRepository.GetByIdAsync(id, cancellationToken);
        if (category == null)
        {
            return Result.Failure("Category not found");
        }

        await _categoryRepository.DeleteAsync(category, cancellationToken);
        return Result.Success();
    }

    public async Task<Result<CategoryDto>> GetByIdAsync(int id, CancellationToken cancellationToken = default)
    {
        var category = await _categoryRepository.GetByIdAsync(id, cancellationToken);
        if (category == null)
        {
            return Result<CategoryDto>.Failure("Category not found");
        }

        return Result<CategoryDto>.Success(MapToDto(category));
    }

    public async Task<Result<List<CategoryDto>>> GetAllAsync(bool includeInactive = false, CancellationToken cancellationToken = default)
    {
        // By default only active categories are returned; passing true also returns inactive ones.
        var categories = includeInactive 
            ? await _categoryRepository.GetAllAsync(cancellationToken)
            : await _categoryRepository.GetActiveAsync(cancellationToken);

        return Result<List<CategoryDto>>.Success(categories.Select(MapToDto).ToList());
    }

    public async Task<Result> SeedDefaultCategoriesAsync(CancellationToken cancellationToken = default)
    {
        // Any existing category, active or inactive, skips seeding entirely. Repeated calls
        // therefore never add the defaults twice, and they never complete a partial set either.
        var existing = await _categoryRepository.GetAllAsync(cancellationToken);
        if (existing.Any())
        {
            return Result.Success();
        }

        var defaultCategories = GetDefaultCategories();
        // Each default is added with its own AddAsync call, which bypasses the validators and the
        // duplicate-name check that CreateAsync uses.
        foreach (var category in defaultCategories)
        {
            await _categoryRepository.AddAsync(category, cancellationToken);
        }

        return Result.Success();
    }

    /// <summary>
    /// CreatedAt is not copied; the DTO carries only the Id, the display fields, IsActive and Type.
    /// </summary>
    private static CategoryDto MapToDto(Category category)
    {
        return new CategoryDto
        {
            Id = category.Id,
            Name = category.Name,
            Description = category.Description,
            Color = category.Color,
            Icon = category.Icon,
            IsActive = category.IsActive,
            Type = category.Type
        };
    }

    /// <summary>
    /// Builds fifteen new, unsaved categories: ten Expense, then five Income, all active and with
    /// Description left unset. DateTime.UtcNow is read separately for each entry, so their
    /// CreatedAt values can differ slightly. Two of the color strings are each used by two entries,
    /// so color alone does not identify a default category.
    /// </summary>
    private static List<Category> GetDefaultCategories()
    {
        return new List<Category>
        {
            // Expense Categories
            new() { Name = "Jedzenie i Napoje", Color = "#FF5733", Icon = "🍔", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Transport", Color = "#3498DB", Icon = "🚗", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Mieszkanie", Color = "#9B59B6", Icon = "🏠", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Rachunki", Color = "#E74C3C", Icon = "💡", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Rozrywka", Color = "#F39C12", Icon = "🎮", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Edukacja", Color = "#16A085", Icon = "📚", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Zdrowie", Color = "#27AE60", Icon = "💊", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Ubezpieczenia", Color = "#2C3E50", Icon = "🛡️", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Oszczędności", Color = "#1ABC9C", Icon = "💰", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Inne Wydatki", Color = "#95A5A6", Icon = "📦", Type = TransactionType.Expense, IsActive = true, CreatedAt = DateTime.UtcNow },
            
            // Income Categories
            new() { Name = "Wynagrodzenie", Color = "#2ECC71", Icon = "💼", Type = TransactionType.Income, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Bonus", Color = "#F1C40F", Icon = "🎁", Type = TransactionType.Income, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Inwestycje", Color = "#E67E22", Icon = "📈", Type = TransactionType.Income, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Zwroty", Color = "#3498DB", Icon = "↩️", Type = TransactionType.Income, IsActive = true, CreatedAt = DateTime.UtcNow },
            new() { Name = "Inne Przychody", Color = "#95A5A6", Icon = "💵", Type = TransactionType.Income, IsActive = true, CreatedAt = DateTime.UtcNow }
        };
    }
}
