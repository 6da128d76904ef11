/*
 * Loads the active categories and then the transactions in a date range, narrows them in memory by
 * category, type, amount bounds and text, and shows them newest first with income, expense and
 * balance totals. The constructor starts category loading before the first search, so a category
 * is already selected when that search runs. Each search refills the shared SearchResults
 * collection, and the summary and both exports read from it. Exports write the current results to
 * a file picked in a save dialog and report the outcome in a message box.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using HomeFinance.Desktop.Commands;
using HomeFinance.Desktop.Services;

namespace HomeFinance.Desktop.ViewModels;

public class SearchViewModel : BaseViewModel
{
    private readonly ITransactionService _transactionService;
    private readonly ICategoryService _categoryService;
    private readonly ExportService _exportService;

    // Filtry
    private DateTime _startDate = DateTime.Now.AddMonths(-1);
    /// <summary>
    /// Together with _startDate, the default range is the month before construction time;
    /// ClearFilters recomputes the same window from the current clock.
    /// </summary>
    private DateTime _endDate = DateTime.Now;
    private decimal? _minAmount;
    private decimal? _maxAmount;
    private string _searchText = string.Empty;
    private CategoryDto? _selectedCategory;
    /// <summary>
    /// Null means no type filter is applied.
    /// </summary>
    private TransactionType? _selectedType;
    private bool _isSearching;

    // Podsumowanie
    private decimal _totalIncome;
    private decimal _totalExpense;
    private decimal _balance;

    /// <summary>
    /// Cleared and refilled in place, so bound views keep the same collection instance;
    /// CalculateSummary and the exports read from it.
    /// </summary>
    public ObservableCollection<TransactionDto> SearchResults { get; } = new();
    /// <summary>
    /// The first element is a placeholder with Id 0, which SearchAsync treats as no category
    /// filter.
    /// </summary>
    public ObservableCollection<CategoryDto> Categories { get; } = new();

    public decimal TotalIncome
    {
        get => _totalIncome;
        set => SetProperty(ref _totalIncome, value);
    }

    public decimal TotalExpense
    {
        get => _totalExpense;
        set => SetProperty(ref _totalExpense, value);
    }

    public decimal Balance
    {
        get => _balance;
        set => SetProperty(ref _balance, value);
    }

    public DateTime StartDate
    {
        get => _startDate;
        set => SetProperty(ref _startDate, value);
    }

    public DateTime EndDate
    {
        get => _endDate;
        set => SetProperty(ref _endDate, value);
    }

    public decimal? MinAmount
    {
        get => _minAmount;
        set => SetProperty(ref _minAmount, value);
    }

    public decimal? MaxAmount
    {
        get => _maxAmount;
        set => SetProperty(ref _maxAmount, value);
    }

    public string SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
    }

    public CategoryDto? SelectedCategory
    {
        get => _selectedCategory;
        set => SetProperty(ref _selectedCategory, value);
    }

    public TransactionType? SelectedType
    {
        get => _selectedType;
        set => SetProperty(ref _selectedType, value);
    }

    public bool IsSearching
    {
        get => _isSearching;
        set => SetProperty(ref _isSearching, value);
    }

    public ICommand SearchCommand { get; }
    public ICommand ClearFiltersCommand { get; }
    public ICommand ExportToExcelCommand { get; }
    public ICommand ExportToCsvCommand { get; }

    public SearchViewModel(
        ITransactionService transactionService,
        ICategoryService categoryService,
        ExportService exportService)
    {
        _transactionService = transactionService;
        _categoryService = categoryService;
        _exportService = exportService;

        SearchCommand = new AsyncRelayCommand(SearchAsync);
        ClearFiltersCommand = new RelayCommand(ClearFilters);
        ExportToExcelCommand = new RelayCommand(ExportToExcel);
        ExportToCsvCommand = new RelayCommand(ExportToCsv);

        // A constructor cannot await, so the task is discarded and the constructor returns before
        // categories or results are loaded.
        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        // Categories are loaded first so that SelectedCategory is the Id 0 entry before the first
        // search reads it.
        await LoadCategoriesAsync();
        await SearchAsync();
    }

    private async Task LoadCategoriesAsync()
    {
        var result = await _categoryService.GetAllAsync();
        // On failure or null data, Categories and SelectedCategory are left as they were.
        if (result.IsSuccess && result.Data != null)
        {
            Categories.Clear();
            // Dodaj opcję "Wszystkie"
            Categories.Add(new CategoryDto { Id = 0, Name = "Wszystkie" });
            foreach (var category in result.Data.Where(c => c.IsActive))
            {
                Categories.Add(category);
            }
            // First() cannot fail here because the Id 0 entry was just added.
            SelectedCategory = Categories.First();
        }
    }

    private async Task SearchAsync()
    {
        // The finally block resets this flag even when the service call throws.
        IsSearching = true;

        try
        {
            // Pobierz transakcje w pasującym zakresie dat
            var result = await _transactionService.GetByDateRangeAsync(StartDate, EndDate);
            // If the service reports failure, SearchResults and the totals keep their previous
            // values.
            if (result.IsSuccess && result.Data != null)
            {
                // Each Where below only composes a lazy query, and its lambda reads the filter
                // property when the foreach enumerates it.
                var filtered = result.Data.AsEnumerable();

                // Filtr kategorii
                if (SelectedCategory != null && SelectedCategory.Id > 0)
                {
                    // The Id > 0 check lets the Id 0 placeholder stand for no category filter.
                    filtered = filtered.Where(t => t.CategoryId == SelectedCategory.Id);
                }

                // Filtr typu
                if (SelectedType != null)
                {
                    filtered = filtered.Where(t => t.Type == SelectedType.Value);
                }

                // Filtr kwoty
                if (MinAmount != null)
                {
                    // Both bounds are inclusive: with MinAmount 50 and MaxAmount 100, amounts of
                    // 50 and 100 are kept; if MinAmount exceeds MaxAmount, no row passes.
                    filtered = filtered.Where(t => t.Amount >= MinAmount.Value);
                }

                if (MaxAmount != null)
                {
                    filtered = filtered.Where(t => t.Amount <= MaxAmount.Value);
                }

                // Filtr tekstowy (w opisie i kategorii)
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    // Case-insensitive substring match on either field; text that is empty or only
                    // whitespace skips this filter.
                    filtered = filtered.Where(t =>
                        t.Description.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ||
                        t.CategoryName.Contains(SearchText, StringComparison.OrdinalIgnoreCase));
                }

                SearchResults.Clear();
                foreach (var transaction in filtered.OrderByDescending(t => t.Date))
                {
                    SearchResults.Add(transaction);
                }

                // Oblicz podsumowanie
                CalculateSummary();
            }
        }
        finally
        {
            IsSearching = false;
        }
    }

    private void CalculateSummary()
    {
        // Totals cover only the filtered rows. Types other than Income and Expense count toward
        // neither sum.
        TotalIncome = SearchResults.Where(t => t.Type == TransactionType.Income).Sum(t => t.Amount);
        TotalExpense = SearchResults.Where(t => t.Type == TransactionType.Expense).Sum(t => t.Amount);
        // For example, income of 300 and expense of 120 give a balance of 180.
        Balance = TotalIncome - TotalExpense;
    }

    private void ClearFilters()
    {
        StartDate = DateTime.Now.AddMonths(-1);
        EndDate = DateTime.Now;
        MinAmount = null;
        MaxAmount = null;
        SearchText = string.Empty;
        // FirstOrDefault returns null if categories were never loaded, which the search then
        // treats as no category filter.
        SelectedCategory = Categories.FirstOrDefault();
        SelectedType = null;
        // The search is started without awaiting, so ClearFilters returns before the results are
        // refreshed.
        _ = SearchAsync();
    }

    private void ExportToExcel()
    {
        // With no results, no dialog is shown and no file is written.
        if (SearchResults.Count == 0)
        {
            MessageBox.Show("Brak wyników do eksportu.", "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        var saveDialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "Excel Files (*.xlsx)|*.xlsx",
            FileName = $"WynikiWyszukiwania_{DateTime.Now:yyyyMMdd}.xlsx"
        };

        // ShowDialog returns a nullable bool, and only an explicit true proceeds; cancelling does
        // nothing.
        if (saveDialog.ShowDialog() == true)
        {
            try
            {
                // A list copy of the results is passed, and any exception from the export is shown
                // to the user instead of propagating.
                _exportService.ExportToExcel(SearchResults.ToList(), saveDialog.FileName);
                MessageBox.Show("Eksport do Excel zakończony pomyślnie!", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas eksportu: {ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Same flow as ExportToExcel, but with the CSV filter, file name and export method.
    /// </summary>
    private void ExportToCsv()
    {
        if (SearchResults.Count == 0)
        {
            MessageBox.Show("Brak wyników do eksportu.", "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        var saveDialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "CSV Files (*.csv)|*.csv",
            FileName = $"WynikiWyszukiwania_{DateTime.Now:yyyyMMdd}.csv"
        };

        if (saveDialog.ShowDialog() == true)
        {
            try
            {
                _exportService.ExportToCsv(SearchResults.ToList(), saveDialog.FileName);
                MessageBox.Show("Eksport do CSV zakończony pomyślnie!", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas eksportu: {ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
