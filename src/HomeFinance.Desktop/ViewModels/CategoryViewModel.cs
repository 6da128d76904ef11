/*
 * Manages categories through one form used both to create a new category and to edit the selected
 * one, with the list including inactive categories. Selecting a category copies its fields into
 * the form and switches on edit mode. Each command can run only when its Can* predicate allows it.
 * After a successful add, update or delete, a message is shown, the form is cleared and the list
 * is reloaded.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using HomeFinance.Desktop.Commands;

namespace HomeFinance.Desktop.ViewModels;

public class CategoryViewModel : BaseViewModel
{
    private readonly ICategoryService _categoryService;

    private CategoryDto? _selectedCategory;
    private string _name = string.Empty;
    private string _description = string.Empty;
    /// <summary>
    /// The same default that ClearForm restores, so a fresh form and a cleared form start with
    /// identical values.
    /// </summary>
    private string _color = "#000000";
    private TransactionType _selectedType = TransactionType.Expense;
    private bool _isEditing;

    public ObservableCollection<CategoryDto> Categories { get; } = new ObservableCollection<CategoryDto>();

    public CategoryDto? SelectedCategory
    {
        get => _selectedCategory;
        set
        {
            // The form is filled only when the selection actually changes to a non-null category.
            // Clearing the selection leaves the fields to ClearForm.
            if (SetProperty(ref _selectedCategory, value))
            {
                if (value != null)
                {
                    LoadCategoryForEditing(value);
                }
            }
        }
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    public string Color
    {
        get => _color;
        set => SetProperty(ref _color, value);
    }

    public TransactionType SelectedType
    {
        get => _selectedType;
        set => SetProperty(ref _selectedType, value);
    }

    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    public ICommand AddCategoryCommand { get; }
    public ICommand UpdateCategoryCommand { get; }
    public ICommand DeleteCategoryCommand { get; }
    public ICommand CancelEditCommand { get; }
    public ICommand RefreshCommand { get; }
    public ICommand SelectColorCommand { get; }

    public CategoryViewModel(ICategoryService categoryService)
    {
        _categoryService = categoryService;

        AddCategoryCommand = new AsyncRelayCommand(AddCategoryAsync, CanAddCategory);
        UpdateCategoryCommand = new AsyncRelayCommand(UpdateCategoryAsync, CanUpdateCategory);
        DeleteCategoryCommand = new AsyncRelayCommand(DeleteCategoryAsync, CanDeleteCategory);
        CancelEditCommand = new RelayCommand(CancelEdit);
        RefreshCommand = new AsyncRelayCommand(LoadCategoriesAsync);
        SelectColorCommand = new RelayCommand<string>(SelectColor);

        _ = LoadCategoriesAsync();
    }

    private async Task LoadCategoriesAsync()
    {
        // Inactive categories are included so they can be viewed and edited here, unlike the
        // budget screen's category list.
        var result = await _categoryService.GetAllAsync(includeInactive: true);
        if (result.IsSuccess && result.Data != null)
        {
            Categories.Clear();
            foreach (var category in result.Data)
            {
                Categories.Add(category);
            }
        }
    }

    /// <summary>
    /// Adding needs create mode and a name that is not blank or whitespace. Description and color
    /// have no checks here.
    /// </summary>
    private bool CanAddCategory() => !IsEditing && !string.IsNullOrWhiteSpace(Name);

    private async Task AddCategoryAsync()
    {
        // An empty description is sent as an empty string, not null.
        var createDto = new CreateCategoryDto
        {
            Name = Name,
            Description = Description,
            Color = Color,
            Type = SelectedType
        };

        var result = await _categoryService.CreateAsync(createDto);
        if (result.IsSuccess)
        {
            MessageBox.Show("Kategoria została dodana pomyślnie!", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            ClearForm();
            await LoadCategoriesAsync();
        }
        else
        {
            var errorMessage = string.Join("\n", result.Errors);
            MessageBox.Show($"Błąd podczas dodawania kategorii:\n{errorMessage}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Updating needs edit mode, a selected category and a non-blank name.
    /// </summary>
    private bool CanUpdateCategory() => IsEditing && SelectedCategory != null && !string.IsNullOrWhiteSpace(Name);

    private async Task UpdateCategoryAsync()
    {
        if (SelectedCategory == null)
            return;

        var updateDto = new UpdateCategoryDto
        {
            Id = SelectedCategory.Id,
            Name = Name,
            Description = Description,
            Color = Color,
            Type = SelectedType,
            IsActive = SelectedCategory.IsActive
        };

        var result = await _categoryService.UpdateAsync(updateDto);
        if (result.IsSuccess)
        {
            MessageBox.Show("Kategoria została zaktualizowana pomyślnie!", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            // ClearForm ends edit mode and drops the selection before the list is rebuilt.
            ClearForm();
            await LoadCategoriesAsync();
        }
        else
        {
            var errorMessage = string.Join("\n", result.Errors);
            MessageBox.Show($"Błąd podczas aktualizacji kategorii:\n{errorMessage}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private bool CanDeleteCategory() => SelectedCategory != null;

    /// <summary>
    /// Deleting needs only a selection, so it works in edit mode too.
    /// </summary>
    private async Task DeleteCategoryAsync()
    {
        if (SelectedCategory == null)
            return;

        var confirmResult = MessageBox.Show(
            $"Czy na pewno chcesz usunąć kategorię:\n{SelectedCategory.Name}?\n\nUWAGA: Nie można usunąć kategorii, która ma przypisane transakcje!",
            "Potwierdzenie usunięcia",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (confirmResult == MessageBoxResult.Yes)
        {
            var result = await _categoryService.DeleteAsync(SelectedCategory.Id);
            if (result.IsSuccess)
            {
                MessageBox.Show("Kategoria została usunięta pomyślnie!", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
                ClearForm();
                await LoadCategoriesAsync();
            }
            else
            {
                // This shows the single Error value, where the add and update paths join the
                // Errors list.
                MessageBox.Show($"Błąd podczas usuwania kategorii:\n{result.Error}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private void LoadCategoryForEditing(CategoryDto category)
    {
        IsEditing = true;
        Name = category.Name;
        // A null description becomes an empty string, so the Description property never holds
        // null.
        Description = category.Description ?? string.Empty;
        Color = category.Color;
        SelectedType = category.Type;
    }

    private void SelectColor(string? colorHex)
    {
        // A null or blank value keeps the current color. Any other string is taken as given,
        // without a format check.
        if (!string.IsNullOrWhiteSpace(colorHex))
        {
            Color = colorHex;
        }
    }

    private void CancelEdit()
    {
        ClearForm();
    }

    private void ClearForm()
    {
        // IsEditing is turned off first and SelectedCategory is cleared last. The setter ignores
        // null, so the fields reset above stay empty.
        IsEditing = false;
        Name = string.Empty;
        Description = string.Empty;
        Color = "#000000";
        SelectedType = TransactionType.Expense;
        SelectedCategory = null;
    }
}
