/*
 * Backs a finance dashboard for one selected month and year. It sums that month's income and
 * expenses, lists its five newest transactions and builds three OxyPlot charts: income against
 * expenses, a per-month trend for the whole year, and the five largest expense categories.
 * Changing SelectedMonth or SelectedYear, or calling RefreshAsync, runs LoadStatisticsAsync. That
 * method sets the totals first and then calls the three chart builders in turn, each publishing a
 * freshly built PlotModel. The constructor only seeds the selection and the year list, so no data
 * is loaded until a selection changes or RefreshAsync runs.
 */
using System.Collections.ObjectModel;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using System.Windows;

namespace HomeFinance.Desktop.ViewModels;

public class DashboardViewModel : BaseViewModel
{
    /// <summary>
    /// Queried three times per load: once for the month totals, once for the whole year and once
    /// more for the month inside the category chart.
    /// </summary>
    private readonly ITransactionService _transactionService;
    /// <summary>
    /// Used only to turn category ids into names for the top-categories chart.
    /// </summary>
    private readonly ICategoryService _categoryService;
    
    private decimal _totalIncome;
    public decimal TotalIncome
    {
        get => _totalIncome;
        set => SetProperty(ref _totalIncome, value);
    }

    private decimal _totalExpense;
    public decimal TotalExpense
    {
        get => _totalExpense;
        set => SetProperty(ref _totalExpense, value);
    }

    private decimal _balance;
    public decimal Balance
    {
        get => _balance;
        set => SetProperty(ref _balance, value);
    }

    private int _selectedMonth;
    public int SelectedMonth
    {
        get => _selectedMonth;
        set 
        { 
            // The reload runs only when SetProperty reports a change, so picking the month already
            // shown does nothing.
            if (SetProperty(ref _selectedMonth, value))
            {
                // The returned task is not awaited; LoadStatisticsAsync catches and shows its own
                // errors, so the setter returns before the data arrives.
                LoadStatisticsAsync();
            }
        }
    }

    private int _selectedYear;
    public int SelectedYear
    {
        get => _selectedYear;
        set 
        { 
            // Changing the year reloads the month totals and also the whole-year trend chart. Two
            // quick changes can start overlapping loads; one that ends after the selection changed
            // sets nothing.
            if (SetProperty(ref _selectedYear, value))
            {
                LoadStatisticsAsync();
            }
        }
    }

    public ObservableCollection<TransactionDto> RecentTransactions { get; } = new();
    public ObservableCollection<int> AvailableYears { get; } = new();

    private PlotModel _pieChartModel = new();
    public PlotModel PieChartModel
    {
        get => _pieChartModel;
        set => SetProperty(ref _pieChartModel, value);
    }

    private PlotModel _monthlyTrendModel = new();
    public PlotModel MonthlyTrendModel
    {
        get => _monthlyTrendModel;
        set => SetProperty(ref _monthlyTrendModel, value);
    }

    private PlotModel _categoryChartModel = new();
    public PlotModel CategoryChartModel
    {
        get => _categoryChartModel;
        set => SetProperty(ref _categoryChartModel, value);
    }

    public DashboardViewModel(ITransactionService transactionService, ICategoryService categoryService)
    {
        _transactionService = transactionService;
        _categoryService = categoryService;
        
        // The fields are set directly rather than through the properties, so construction starts
        // no load.
        var now = DateTime.Now;
        _selectedMonth = now.Month;
        _selectedYear = now.Year;
        
        // Populate available years (current year and 5 years back)
        for (int i = 0; i < 6; i++)
        {
            // Years are added newest first: for a current year Y the list reads Y, Y-1, down to
            // Y-5.
            AvailableYears.Add(now.Year - i);
        }
    }

    /// <summary>
    /// Runs three queries for one selection: the month, then the year, then the month again with
    /// the categories. If the month query fails or returns null, no value or chart changes and the
    /// previous month's figures stay on screen; the same holds once another month is selected.
    /// </summary>
    private async Task LoadStatisticsAsync()
    {
        try
        {
            // SelectedMonth must be 1 to 12, otherwise the DateTime constructor throws and the
            // catch below shows the error.
            var firstDay = new DateTime(SelectedYear, SelectedMonth, 1);
            // Last day of the month, e.g. February 2024: 1 March 2024 minus one day gives 29
            // February.
            var lastDay = firstDay.AddMonths(1).AddDays(-1);

            var result = await _transactionService.GetByDateRangeAsync(firstDay, lastDay);
            
            // The first day is rebuilt from the current selection after the await, so a month
            // change during the query makes this run drop its data.
            if (result.IsSuccess && result.Data != null && firstDay == new DateTime(SelectedYear, SelectedMonth, 1))
            {
                var transactions = result.Data;
                
                // The pie chart built later reads these properties, so the totals must be set
                // before it runs; a month with no transactions gives 0 for both.
                TotalIncome = transactions.Where(t => t.Type == TransactionType.Income).Sum(t => t.Amount);
                TotalExpense = transactions.Where(t => t.Type == TransactionType.Expense).Sum(t => t.Amount);
                // Read back from the two properties just set, e.g. income 3000 and expense 1200
                // give 1800; it goes negative when spending is higher.
                Balance = TotalIncome - TotalExpense;

                // Update recent transactions
                RecentTransactions.Clear();
                // Cleared just above so months never mix; gives fewer than five items when the
                // month has fewer transactions.
                foreach (var t in transactions.OrderByDescending(t => t.Date).Take(5))
                {
                    RecentTransactions.Add(t);
                }

                // Update pie chart
                UpdatePieChart();
                
                // Update monthly trend chart
                await UpdateMonthlyTrendChartAsync();
                
                // Update category chart
                await UpdateCategoryChartAsync();
            }
        }
        catch (Exception ex)
        {
            // Catches errors from building the date, the month query and the pie chart; the trend
            // and category builders catch their own, and values already set stay set.
            MessageBox.Show($"Error loading statistics: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Builds a new pie from TotalIncome and TotalExpense only, so it shows whatever totals were
    /// set last.
    /// </summary>
    private void UpdatePieChart()
    {
        var model = new PlotModel { Title = "Przychody vs Wydatki" };

        var series = new PieSeries
        {
            InsideLabelPosition = 0.5,
            AngleSpan = 360,
            StartAngle = 0
        };

        // A slice is added only for a positive total, so with both zero the pie has no slices;
        // income 3000 against expense 1200 splits it about 71% to 29%.
        if (TotalIncome > 0)
        {
            series.Slices.Add(new PieSlice("Przychody", (double)TotalIncome)
            {
                Fill = OxyColor.FromRgb(46, 204, 113), // green
                IsExploded = false
            });
        }
        if (TotalExpense > 0)
        {
            series.Slices.Add(new PieSlice("Wydatki", (double)TotalExpense)
            {
                Fill = OxyColor.FromRgb(231, 76, 60), // red
                IsExploded = false
            });
        }

        model.Series.Add(series);
        // A new model replaces the old one instead of editing it, so the property change makes the
        // view redraw.
        PieChartModel = model;
    }

    /// <summary>
    /// Queries the whole selected year and plots per-month income and expense as two twelve-point
    /// lines.
    /// </summary>
    private async Task UpdateMonthlyTrendChartAsync()
    {
        try
        {
            // Get data for entire year
            var firstDayOfYear = new DateTime(SelectedYear, 1, 1);
            var lastDayOfYear = new DateTime(SelectedYear, 12, 31);
            
            var result = await _transactionService.GetByDateRangeAsync(firstDayOfYear, lastDayOfYear);
            // The year is compared after the await, so if the year changes during the query this
            // result is dropped.
            if (result.IsSuccess && result.Data != null && firstDayOfYear.Year == SelectedYear)
            {
                var transactions = result.Data;
                
                // Group by month
                var monthlyIncome = new double[12];
                var monthlyExpense = new double[12];
                
                foreach (var transaction in transactions)
                {
                    // Months 1 to 12 map to indexes 0 to 11, e.g. a March transaction adds to
                    // index 2 and is drawn at x = 3.
                    int monthIndex = transaction.Date.Month - 1;
                    if (transaction.Type == TransactionType.Income)
                    {
                        monthlyIncome[monthIndex] += (double)transaction.Amount;
                    }
                    else
                    {
                        // Every transaction not typed Income is added to the expense line.
                        monthlyExpense[monthIndex] += (double)transaction.Amount;
                    }
                }
                
                var model = new PlotModel { Title = "Trendy miesięczne w całym roku" };
                
                // The 0.5 to 12.5 range leaves half a step of space on either side of the points
                // at 1 through 12.
                var xAxis = new LinearAxis
                {
                    Position = AxisPosition.Bottom,
                    Title = "Miesiąc",
                    Minimum = 0.5,
                    Maximum = 12.5,
                    MajorStep = 1,
                    MinorStep = 1
                };
                model.Axes.Add(xAxis);
                
                var yAxis = new LinearAxis
                {
                    Position = AxisPosition.Left,
                    Title = "Kwota (PLN)",
                    MinimumPadding = 0.1,
                    MaximumPadding = 0.1
                };
                model.Axes.Add(yAxis);
                
                // Income line
                var incomeSeries = new LineSeries
                {
                    Title = "Przychody",
                    Color = OxyColor.FromRgb(39, 174, 96),
                    MarkerType = MarkerType.Circle,
                    MarkerSize = 4,
                    MarkerFill = OxyColor.FromRgb(39, 174, 96),
                    StrokeThickness = 2
                };
                
                // Expense line
                var expenseSeries = new LineSeries
                {
                    Title = "Wydatki",
                    Color = OxyColor.FromRgb(231, 76, 60),
                    MarkerType = MarkerType.Circle,
                    MarkerSize = 4,
                    MarkerFill = OxyColor.FromRgb(231, 76, 60),
                    StrokeThickness = 2
                };
                
                // Each month gets a point, with 0 where it has no transactions, so both lines span
                // the whole axis.
                for (int i = 0; i < 12; i++)
                {
                    incomeSeries.Points.Add(new DataPoint(i + 1, monthlyIncome[i]));
                    expenseSeries.Points.Add(new DataPoint(i + 1, monthlyExpense[i]));
                }
                
                model.Series.Add(incomeSeries);
                model.Series.Add(expenseSeries);
                
                MonthlyTrendModel = model;
            }
        }
        catch (Exception ex)
        {
            // On failure the previous trend chart stays; the month totals already set are not
            // touched.
            MessageBox.Show($"Error loading monthly trend: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Queries the month again, loads all categories and charts the five categories with the
    /// largest expense totals as horizontal bars.
    /// </summary>
    private async Task UpdateCategoryChartAsync()
    {
        try
        {
            // Get transactions for selected month
            var firstDay = new DateTime(SelectedYear, SelectedMonth, 1);
            var lastDay = firstDay.AddMonths(1).AddDays(-1);
            
            var transactionResult = await _transactionService.GetByDateRangeAsync(firstDay, lastDay);
            var categoryResult = await _categoryService.GetAllAsync();
            
            if (transactionResult.IsSuccess && transactionResult.Data != null && 
                categoryResult.IsSuccess && categoryResult.Data != null &&
                firstDay == new DateTime(SelectedYear, SelectedMonth, 1))
            {
                var transactions = transactionResult.Data;
                // ToDictionary throws on a repeated category Id; the catch below then shows the
                // error and the previous chart stays.
                var categories = categoryResult.Data.ToDictionary(c => c.Id, c => c.Name);
                
                // Transactions whose CategoryId has no matching category are grouped under one
                // fallback label instead of throwing.
                var categoryExpenses = transactions
                    .Where(t => t.Type == TransactionType.Expense)
                    .GroupBy(t => t.CategoryId)
                    .Select(g => new 
                    { 
                        CategoryName = categories.ContainsKey(g.Key) ? categories[g.Key] : "Nieznana",
                        Total = g.Sum(t => t.Amount)
                    })
                    .OrderByDescending(x => x.Total)
                    .Take(5)
                    .ToList();
                
                if (categoryExpenses.Any())
                {
                    var model = new PlotModel { Title = "Top 5 kategorii wydatków" };
                    
                    var categoryAxis = new CategoryAxis
                    {
                        Position = AxisPosition.Left,
                        ItemsSource = categoryExpenses.Select(c => c.CategoryName).ToList()
                    };
                    model.Axes.Add(categoryAxis);
                    
                    var valueAxis = new LinearAxis
                    {
                        Position = AxisPosition.Bottom,
                        Title = "Kwota (PLN)",
                        MinimumPadding = 0.1,
                        MaximumPadding = 0.1
                    };
                    model.Axes.Add(valueAxis);
                    
                    var barSeries = new BarSeries
                    {
                        FillColor = OxyColor.FromRgb(52, 152, 219)
                    };
                    barSeries.ItemsSource = categoryExpenses.Select(ct => new BarItem((double)ct.Total)).ToList();
                    
                    model.Series.Add(barSeries);
                    CategoryChartModel = model;
                }
                else
                {
                    // With no expenses this month the chart becomes an empty titled model,
                    // clearing the bars of an earlier month.
                    CategoryChartModel = new PlotModel { Title = "Top 5 kategorii wydatków" };
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error loading category chart: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Unlike the selection setters, this lets the caller await the reload.
    /// </summary>
    public async Task RefreshAsync()
    {
        await LoadStatisticsAsync();
    }
}
