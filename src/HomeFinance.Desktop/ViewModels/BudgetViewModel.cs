/*
 * Runs the budget screen: it lists the budgets for one filter month and year and offers a single
 * form that both creates budgets and edits the selected one. Picking a budget copies it into the
 * form and switches to edit mode, and ClearForm returns the form to create mode. After every
 * successful add, update or delete, the list is reloaded for the current filter, the form is
 * cleared and the optional dashboard is refreshed, in that order. Only active expense categories
 * can be chosen, and any change to FilterMonth or FilterYear starts a new list load.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using HomeFinance.Desktop.Commands;

namespace HomeFinance.Desktop.ViewModels;

public class BudgetViewModel : BaseViewModel
{
    private readonly IBudgetService _budgetService;
    private readonly ICategoryService _categoryService;
    /// <summary>
    /// Optional; when null, successful changes skip the dashboard refresh and everything else runs
    /// the same.
    /// </summary>
    private readonly DashboardViewModel? _dashboardViewModel;

    private BudgetDto? _selectedBudget;
    private CategoryDto? _selectedCategory;
    private decimal _amount;
    private int _selectedMonth;
    private int _selectedYear;
    private bool _isEditing;
    private int _filterMonth;
    private int _filterYear;

    public ObservableCollection<BudgetDto> Budgets { get; } = new ObservableCollection<BudgetDto>();
    public ObservableCollection<CategoryDto> ExpenseCategories { get; } = new ObservableCollection<CategoryDto>();

    public ObservableCollection<int> Months { get; } = new ObservableCollection<int>();
    public ObservableCollection<int> Years { get; } = new ObservableCollection<int>();

    public BudgetDto? SelectedBudget
    {
        get => _selectedBudget;
        set
        {
            // The form is filled only when SetProperty reports a change, so choosing the budget
            // that is already selected does not reload the form. Setting null loads nothing, and
            // ClearForm resets the fields itself.
            if (SetProperty(ref _selectedBudget, value))
            {
                if (value != null)
                {
                    LoadBudgetForEditing(value);
                }
            }
        }
    }

    public CategoryDto? SelectedCategory
    {
        get => _selectedCategory;
        set => SetProperty(ref _selectedCategory, value);
    }

    public decimal Amount
    {
        get => _amount;
        set => SetProperty(ref _amount, value);
    }

    public int SelectedMonth
    {
        get => _selectedMonth;
        set => SetProperty(ref _selectedMonth, value);
    }

    public int SelectedYear
    {
        get => _selectedYear;
        set => SetProperty(ref _selectedYear, value);
    }

    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    public int FilterMonth
    {
        get => _filterMonth;
        set
        {
            // The load is started but not awaited. Several fast filter changes can leave loads
            // overlapping, which is why LoadBudgetsAsync checks the filter again before it writes
            // to the list.
            if (SetProperty(ref _filterMonth, value))
            {
                _ = LoadBudgetsAsync();
            }
        }
    }

    public int FilterYear
    {
        get => _filterYear;
        set
        {
            if (SetProperty(ref _filterYear, value))
            {
                _ = LoadBudgetsAsync();
            }
        }
    }

    public ICommand AddBudgetCommand { get; }
    public ICommand UpdateBudgetCommand { get; }
    public ICommand DeleteBudgetCommand { get; }
    public ICommand CancelEditCommand { get; }
    public ICommand RefreshCommand { get; }

    public BudgetViewModel(IBudgetService budgetService, ICategoryService categoryService, DashboardViewModel? dashboardViewModel = null)
    {
        _budgetService = budgetService;
        _categoryService = categoryService;
        _dashboardViewModel = dashboardViewModel;

        // Add and Update are enabled in opposite modes, so the form always offers exactly one of
        // them. Delete depends only on a budget being selected.
        AddBudgetCommand = new AsyncRelayCommand<object>(AddBudgetAsync, _ => !IsEditing);
        UpdateBudgetCommand = new AsyncRelayCommand<object>(UpdateBudgetAsync, _ => IsEditing);
        DeleteBudgetCommand = new AsyncRelayCommand<object>(DeleteBudgetAsync, _ => SelectedBudget != null);
        CancelEditCommand = new RelayCommand<object>(_ => ClearForm());
        RefreshCommand = new AsyncRelayCommand<object>(LoadBudgetsAsync);

        // This must run before the first load, because it sets the filter to the current month and
        // year. Otherwise the filter would still be 0 and 0 when LoadBudgetsAsync reads it.
        InitializeMonthsAndYears();
        _ = LoadCategoriesAsync();
        _ = LoadBudgetsAsync();
    }

    private void InitializeMonthsAndYears()
    {
        // Months are the numbers 1 to 12, not names.
        for (int i = 1; i <= 12; i++)
        {
            Months.Add(i);
        }

        var currentYear = DateTime.Now.Year;
        // For a current year Y, the range is Y-2 through Y+5, which is eight entries.
        for (int i = currentYear - 2; i <= currentYear + 5; i++)
        {
            Years.Add(i);
        }

        // The backing fields are written directly so that the FilterMonth and FilterYear setters
        // do not start extra loads during construction.
        _selectedMonth = DateTime.Now.Month;
        _selectedYear = currentYear;
        _filterMonth = DateTime.Now.Month;
        _filterYear = currentYear;
    }

    private async Task LoadCategoriesAsync(object? parameter = null)
    {
        var result = await _categoryService.GetAllAsync();
        if (result.IsSuccess && result.Data != null)
        {
            ExpenseCategories.Clear();
            // Only active expense categories are kept. A budget whose category is inactive or not
            // an expense will not find a match in this list when it is edited.
            foreach (var cat in result.Data.Where(c => c.Type == TransactionType.Expense && c.IsActive))
            {
                ExpenseCategories.Add(cat);
            }

            // If nothing qualifies, SelectedCategory keeps its previous value, which is null on
            // the first load.
            if (ExpenseCategories.Any())
            {
                SelectedCategory = ExpenseCategories.First();
            }
        }
    }

    private async Task LoadBudgetsAsync(object? parameter = null)
    {
        // The filter is read once before the await so that the guard below can tell whether it
        // changed while the service call ran.
        var (month, year) = (FilterMonth, FilterYear);
        var result = await _budgetService.GetByMonthYearAsync(month, year);
        // On failure the current list stays as it is, with no message shown; so it does when the
        // filter changed while this load ran, and the later load fills it.
        if (result.IsSuccess && result.Data != null && month == FilterMonth && year == FilterYear)
        {
            Budgets.Clear();
            foreach (var budget in result.Data)
            {
                Budgets.Add(budget);
            }
        }
    }

    private async Task AddBudgetAsync(object? parameter)
    {
        // Validation runs in order: category first, then amount. Only the first failure is shown.
        if (SelectedCategory == null)
        {
            MessageBox.Show("Proszę wybrać kategorię.", "Walidacja", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Zero and negative amounts are rejected here, before the service is called.
        if (Amount <= 0)
        {
            MessageBox.Show("Kwota budżetu musi być większa od zera.", "Walidacja", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var createDto = new CreateBudgetDto
        {
            CategoryId = SelectedCategory.Id,
            Amount = Amount,
            Month = SelectedMonth,
            Year = SelectedYear
        };

        var result = await _budgetService.CreateAsync(createDto);
        if (result.IsSuccess)
        {
            // The list is reloaded using the filter, not the form's month and year. A budget added
            // for another month therefore does not appear until the filter is changed to that
            // month.
            await LoadBudgetsAsync();
            ClearForm();
            if (_dashboardViewModel != null)
            {
                await _dashboardViewModel.RefreshAsync();
            }
            MessageBox.Show("Budżet został dodany pomyślnie.", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        else
        {
            MessageBox.Show($"Błąd podczas dodawania budżetu:\n{string.Join("\n", result.Errors)}",
                "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task UpdateBudgetAsync(object? parameter)
    {
        // No message is shown here. SelectedCategory is null when the edited budget's category was
        // missing from ExpenseCategories.
        if (SelectedBudget == null || SelectedCategory == null)
        {
            return;
        }

        if (Amount <= 0)
        {
            MessageBox.Show("Kwota budżetu musi być większa od zera.", "Walidacja", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var updateDto = new UpdateBudgetDto
        {
            Id = SelectedBudget.Id,
            CategoryId = SelectedCategory.Id,
            Amount = Amount,
            Month = SelectedMonth,
            Year = SelectedYear
        };

        var result = await _budgetService.UpdateAsync(updateDto);
        if (result.IsSuccess)
        {
            await LoadBudgetsAsync();
            ClearForm();
            if (_dashboardViewModel != null)
            {
                await _dashboardViewModel.RefreshAsync();
            }
            MessageBox.Show("Budżet został zaktualizowany pomyślnie.", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        else
        {
            MessageBox.Show($"Błąd podczas aktualizacji budżetu:\n{string.Join("\n", result.Errors)}",
                "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task DeleteBudgetAsync(object? parameter)
    {
        if (SelectedBudget == null)
        {
            return;
        }

        var confirmResult = MessageBox.Show(
            $"Czy na pewno chcesz usunąć budżet dla kategorii '{SelectedBudget.CategoryName}'?",
            "Potwierdzenie",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question);

        // Nothing happens unless the user answers Yes. Choosing No leaves the selection and the
        // form as they were.
        if (confirmResult == MessageBoxResult.Yes)
        {
            var result = await _budgetService.DeleteAsync(SelectedBudget.Id);
            if (result.IsSuccess)
            {
                await LoadBudgetsAsync();
                ClearForm();
                if (_dashboardViewModel != null)
                {
                    await _dashboardViewModel.RefreshAsync();
                }
                MessageBox.Show("Budżet został usunięty pomyślnie.", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show($"Błąd podczas usuwania budżetu:\n{string.Join("\n", result.Errors)}",
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private void LoadBudgetForEditing(BudgetDto budget)
    {
        // IsEditing is set first, so the form is already in edit mode while the rest of the fields
        // are filled in.
        IsEditing = true;
        // FirstOrDefault returns null when the category is not among the active expense
        // categories. Update then does nothing until another category is picked.
        SelectedCategory = ExpenseCategories.FirstOrDefault(c => c.Id == budget.CategoryId);
        Amount = budget.Amount;
        SelectedMonth = budget.Month;
        SelectedYear = budget.Year;
    }

    private void ClearForm()
    {
        IsEditing = false;
        // Setting null here does not call LoadBudgetForEditing, because the setter loads only
        // non-null values.
        SelectedBudget = null;
        SelectedCategory = ExpenseCategories.FirstOrDefault();
        Amount = 0;
        // The month and year reset to today, not to the filter, so after a change the form can
        // point at a different month than the list shows.
        SelectedMonth = DateTime.Now.Month;
        SelectedYear = DateTime.Now.Year;
    }
}
