/*
 * Drives a reporting screen: it holds a date range and optional category and type filters, fetches
 * that range's transactions from the transaction service, filters them in memory, and exposes the
 * rows with income, expense and net totals. Saving, exporting to Excel or CSV, and printing each
 * regenerate the report from the current range first, then pass the filtered rows or totals to the
 * report or export service. The saved-report list shows the report service's most recent entries
 * and is reloaded after each save or delete. The constructor sets the range to the current month
 * and starts loading categories, saved reports and a first report without awaiting them. Failed
 * service results and export or print exceptions are reported to the user in message boxes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using HomeFinance.Desktop.Commands;
using HomeFinance.Desktop.Services;
using Microsoft.Win32;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows;

namespace HomeFinance.Desktop.ViewModels;

/// <summary>
/// The bool returned by the base class's SetProperty is what the two ShowAll setters below test
/// before clearing a selection.
/// </summary>
public class ReportViewModel : BaseViewModel
{
    private readonly ITransactionService _transactionService;
    private readonly ICategoryService _categoryService;
    private readonly IReportService _reportService;
    private readonly ExportService _exportService;

    private DateTime _startDate;
    private DateTime _endDate;
    /// <summary>
    /// The category and type selections only take effect while the matching ShowAll flag is false;
    /// GenerateReportAsync checks both together.
    /// </summary>
    private CategoryDto? _selectedCategory;
    private TransactionType? _selectedType;
    /// <summary>
    /// Both flags start true, so the first report has no category or type filter.
    /// </summary>
    private bool _showAllCategories = true;
    private bool _showAllTypes = true;
    private ReportDto? _currentReport;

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

    public bool ShowAllCategories
    {
        get => _showAllCategories;
        set
        {
            // Turning the flag on clears the selection. Turning it off leaves the selection null
            // until the user picks one, and a null selection applies no filter.
            if (SetProperty(ref _showAllCategories, value) && value)
            {
                SelectedCategory = null;
            }
        }
    }

    public bool ShowAllTypes
    {
        get => _showAllTypes;
        set
        {
            if (SetProperty(ref _showAllTypes, value) && value)
            {
                SelectedType = null;
            }
        }
    }

    /// <summary>
    /// Holds the current rows, newest first. The save, export and print commands can run only while
    /// it has at least one row.
    /// </summary>
    public ObservableCollection<TransactionDto> FilteredTransactions { get; } = new();
    public ObservableCollection<CategoryDto> Categories { get; } = new();
    public ObservableCollection<ReportDto> SavedReports { get; } = new();

    /// <summary>
    /// These are auto-properties with private setters and raise no notification themselves, so
    /// GenerateReportAsync raises OnPropertyChanged for each one after setting them.
    /// </summary>
    public decimal TotalIncome { get; private set; }
    public decimal TotalExpense { get; private set; }
    public decimal NetBalance { get; private set; }

    public ICommand GenerateReportCommand { get; }
    public ICommand SaveReportCommand { get; }
    public ICommand LoadSavedReportsCommand { get; }
    public ICommand DeleteReportCommand { get; }
    public ICommand ExportToExcelCommand { get; }
    public ICommand ExportToCsvCommand { get; }
    public ICommand PrintReportCommand { get; }
    public ICommand SetCurrentMonthCommand { get; }
    public ICommand SetCurrentYearCommand { get; }
    public ICommand SetLastMonthCommand { get; }

    public ReportViewModel(
        ITransactionService transactionService, 
        ICategoryService categoryService,
        IReportService reportService,
        ExportService exportService)
    {
        _transactionService = transactionService;
        _categoryService = categoryService;
        _reportService = reportService;
        _exportService = exportService;

        // Default to current month
        var now = DateTime.Now;
        _startDate = new DateTime(now.Year, now.Month, 1);
        // Adding a month to the first day and stepping back one day lands on that month's last
        // day, whether the month has 28, 29, 30 or 31 days.
        _endDate = _startDate.AddMonths(1).AddDays(-1);

        GenerateReportCommand = new AsyncRelayCommand<object>(GenerateReportAsync);
        SaveReportCommand = new AsyncRelayCommand<object>(SaveReportAsync, _ => FilteredTransactions.Any());
        LoadSavedReportsCommand = new AsyncRelayCommand<object>(LoadSavedReportsAsync);
        DeleteReportCommand = new AsyncRelayCommand<ReportDto>(DeleteReportAsync);
        // The lambdas adapt the export methods to the command's delegate. The CanExecute check is
        // the same row test used by saving and printing.
        ExportToExcelCommand = new AsyncRelayCommand<object>(
            async param => await ExportToExcelAsync(param),
            _ => FilteredTransactions.Any());
        ExportToCsvCommand = new AsyncRelayCommand<object>(
            async param => await ExportToCsvAsync(param),
            _ => FilteredTransactions.Any());
        // Printing, like saving and exporting, first generates for the dates shown, so the printed
        // period, rows and totals belong together.
        PrintReportCommand = new AsyncRelayCommand<object>(async param =>
        {
            await GenerateReportAsync();
            PrintReport(param);
        }, _ => FilteredTransactions.Any());
        SetCurrentMonthCommand = new RelayCommand<object>(_ => SetCurrentMonth());
        SetCurrentYearCommand = new RelayCommand<object>(_ => SetCurrentYear());
        SetLastMonthCommand = new RelayCommand<object>(_ => SetLastMonth());

        // These calls are not awaited, so the constructor returns before any data arrives and the
        // three loads may finish in any order.
        _ = LoadCategoriesAsync();
        _ = LoadSavedReportsAsync();
        _ = GenerateReportAsync();
    }

    private async Task LoadCategoriesAsync(object? parameter = null)
    {
        var result = await _categoryService.GetAllAsync(includeInactive: false);
        if (result.IsSuccess && result.Data != null)
        {
            Categories.Clear();
            // Categories are requested without inactive ones and are filtered on IsActive again
            // here, so only active categories reach the list.
            foreach (var c in result.Data.Where(c => c.IsActive))
            {
                Categories.Add(c);
            }
        }
    }

    private async Task GenerateReportAsync(object? parameter = null)
    {
        // On an inverted range nothing is fetched, and the previous rows and totals stay on
        // screen.
        if (StartDate > EndDate)
        {
            MessageBox.Show("Data początkowa nie może być późniejsza niż data końcowa.", 
                "Walidacja", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var result = await _transactionService.GetByDateRangeAsync(StartDate, EndDate);
        
        if (result.IsSuccess && result.Data != null)
        {
            // The list is cleared only after a successful fetch, so a failed fetch leaves the
            // previous rows and totals in place.
            FilteredTransactions.Clear();
            
            var filtered = result.Data.AsEnumerable();

            // The category and type filters combine, so a row must match both when both are
            // active.
            if (!ShowAllCategories && SelectedCategory != null)
            {
                filtered = filtered.Where(t => t.CategoryId == SelectedCategory.Id);
            }

            if (!ShowAllTypes && SelectedType.HasValue)
            {
                filtered = filtered.Where(t => t.Type == SelectedType.Value);
            }

            // Rows are added newest first. The sort is done after filtering, so only the kept rows
            // are ordered.
            foreach (var transaction in filtered.OrderByDescending(t => t.Date))
            {
                FilteredTransactions.Add(transaction);
            }

            // Calculate totals
            TotalIncome = FilteredTransactions.Where(t => t.Type == TransactionType.Income).Sum(t => t.Amount);
            // Rows of each type feed only their own total. For example, income rows of 5000 and
            // expense rows of 3200 give a net balance of 1800.
            TotalExpense = FilteredTransactions.Where(t => t.Type == TransactionType.Expense).Sum(t => t.Amount);
            NetBalance = TotalIncome - TotalExpense;
            
            OnPropertyChanged(nameof(TotalIncome));
            OnPropertyChanged(nameof(TotalExpense));
            OnPropertyChanged(nameof(NetBalance));
        }
        else
        {
            MessageBox.Show($"Błąd podczas generowania raportu:\n{string.Join("\n", result.Errors)}", 
                "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task ExportToExcelAsync(object? parameter)
    {
        // Generated for the dates shown, so the file named after them holds their rows.
        await GenerateReportAsync();

        // The suggested file name is built from the range in yyyy-MM-dd form, so each period gets
        // a distinct default name.
        var saveDialog = new SaveFileDialog
        {
            Filter = "Excel Files (*.xlsx)|*.xlsx",
            FileName = $"Raport_{StartDate:yyyy-MM-dd}_{EndDate:yyyy-MM-dd}.xlsx"
        };

        if (saveDialog.ShowDialog() == true)
        {
            try
            {
                // The export runs on a worker thread so the UI thread is not blocked. Its
                // exceptions pass through the await into the catch below.
                await Task.Run(() => 
                {
                    _exportService.ExportToExcel(
                        FilteredTransactions.ToList(), 
                        saveDialog.FileName);
                });
                
                MessageBox.Show($"Raport został wyeksportowany do:\n{saveDialog.FileName}", 
                    "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas eksportu do Excel:\n{ex.Message}", 
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private async Task ExportToCsvAsync(object? parameter)
    {
        // Regenerates first, as the Excel export does, so the file holds the rows for the dates in
        // its name.
        await GenerateReportAsync();

        var saveDialog = new SaveFileDialog
        {
            Filter = "CSV Files (*.csv)|*.csv",
            FileName = $"Raport_{StartDate:yyyy-MM-dd}_{EndDate:yyyy-MM-dd}.csv"
        };

        if (saveDialog.ShowDialog() == true)
        {
            try
            {
                // The CSV writing runs off the UI thread, and the message box after the await
                // confirms the chosen path.
                await Task.Run(() => 
                {
                    _exportService.ExportToCsv(
                        FilteredTransactions.ToList(), 
                        saveDialog.FileName);
                });
                
                MessageBox.Show($"Raport został wyeksportowany do:\n{saveDialog.FileName}", 
                    "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas eksportu do CSV:\n{ex.Message}", 
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private void SetCurrentMonth()
    {
        var now = DateTime.Now;
        StartDate = new DateTime(now.Year, now.Month, 1);
        EndDate = StartDate.AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// A full calendar year is 365 or 366 days, which DetermineReportType classifies as Yearly when
    /// saved.
    /// </summary>
    private void SetCurrentYear()
    {
        var now = DateTime.Now;
        StartDate = new DateTime(now.Year, 1, 1);
        EndDate = new DateTime(now.Year, 12, 31);
    }

    private void SetLastMonth()
    {
        // Only the year and month of the shifted date are used, so the day clamping done by
        // AddMonths does not matter. In January this gives December of the previous year.
        var lastMonth = DateTime.Now.AddMonths(-1);
        StartDate = new DateTime(lastMonth.Year, lastMonth.Month, 1);
        EndDate = StartDate.AddMonths(1).AddDays(-1);
    }

    private async Task SaveReportAsync(object? parameter)
    {
        // Generated for the dates shown, so the stored totals are those of the stored period.
        await GenerateReportAsync();

        // When the regenerated report has no rows, nothing is sent to the report service.
        if (!FilteredTransactions.Any())
        {
            MessageBox.Show("Brak danych do zapisania. Najpierw wygeneruj raport.", 
                "Walidacja", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // The type comes only from the length of the range, not from whether it lines up with
        // calendar months or years.
        var reportType = DetermineReportType(StartDate, EndDate);

        var createDto = new CreateReportDto
        {
            ReportType = reportType,
            StartDate = StartDate,
            EndDate = EndDate,
            TotalIncome = TotalIncome,
            TotalExpense = TotalExpense,
            Balance = NetBalance
        };

        var result = await _reportService.CreateAsync(createDto);

        if (result.IsSuccess && result.Data != null)
        {
            _currentReport = result.Data;
            MessageBox.Show("Raport został zapisany pomyślnie.", 
                "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            // Reloads the list so the new report appears among the recent ones.
            await LoadSavedReportsAsync();
        }
        else
        {
            MessageBox.Show($"Błąd podczas zapisywania raportu:\n{string.Join("\n", result.Errors)}", 
                "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task LoadSavedReportsAsync(object? parameter = null)
    {
        // Only the 20 most recent reports are requested, so older saved reports do not appear in
        // the list.
        var result = await _reportService.GetRecentAsync(20);
        
        if (result.IsSuccess && result.Data != null)
        {
            SavedReports.Clear();
            foreach (var report in result.Data)
            {
                SavedReports.Add(report);
            }
        }
    }

    private async Task DeleteReportAsync(ReportDto? report)
    {
        // A null parameter from the command binding is ignored without asking the user anything.
        if (report == null) return;

        var result = MessageBox.Show(
            $"Czy na pewno chcesz usunąć raport z okresu {report.StartDate:yyyy-MM-dd} - {report.EndDate:yyyy-MM-dd}?",
            "Potwierdzenie",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question);

        if (result == MessageBoxResult.Yes)
        {
            // The delete call is made only after the user answers Yes. Answering No leaves the
            // report and the list unchanged.
            var deleteResult = await _reportService.DeleteAsync(report.Id);
            
            if (deleteResult.IsSuccess)
            {
                MessageBox.Show("Raport został usunięty.", 
                    "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
                await LoadSavedReportsAsync();
            }
            else
            {
                MessageBox.Show($"Błąd podczas usuwania raportu:\n{string.Join("\n", deleteResult.Errors)}", 
                    "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private ReportType DetermineReportType(DateTime startDate, DateTime endDate)
    {
        // The count includes both ends: a range from the first to the last day of a 30-day month
        // spans 29 days, plus one gives 30, which is Monthly. Any 28 to 31 day range counts as
        // Monthly, 365 or 366 days as Yearly, and anything else, such as 7 days, as Custom.
        var days = (endDate - startDate).Days + 1;
        
        if (days >= 28 && days <= 31)
            return ReportType.Monthly;
        if (days >= 365 && days <= 366)
            return ReportType.Yearly;
        
        return ReportType.Custom;
    }

    private void PrintReport(object? parameter)
    {
        try
        {
            // The document is built before the dialog opens and is simply discarded if the user
            // cancels.
            var printDocument = _exportService.CreatePrintDocument(
                FilteredTransactions.ToList(),
                StartDate,
                EndDate,
                TotalIncome,
                TotalExpense,
                NetBalance);

            var printDialog = new PrintDialog();

            if (printDialog.ShowDialog() == true)
            {
                // Sizing the pages to the chosen printer's printable area makes the document
                // paginate to fit that printer.
                printDocument.PageHeight = printDialog.PrintableAreaHeight;
                printDocument.PageWidth = printDialog.PrintableAreaWidth;
                
                // The paginator from this interface is what PrintDocument prints. The second
                // argument is the job description shown in the print queue.
                IDocumentPaginatorSource idpSource = printDocument;
                printDialog.PrintDocument(idpSource.DocumentPaginator, 
                    $"HomeFinance - Raport {StartDate:yyyy-MM-dd} - {EndDate:yyyy-MM-dd}");

                MessageBox.Show("Raport został wysłany do drukarki.", 
                    "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            // Catches failures from both building the document and printing it, so neither reaches
            // the command.
            MessageBox.Show($"Błąd podczas drukowania raportu:\n{ex.Message}", 
                "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
