/*
 * Holds one instance of each page view model and exposes the one on screen as CurrentViewModel;
 * each navigation command just swaps that reference. Because the same instances are reused, a page
 * keeps its state when the user leaves and comes back. Navigating to the dashboard reloads nothing
 * by itself, and the dashboard is the starting page.
 */
using System.Windows.Input;
using HomeFinance.Desktop.Commands;

namespace HomeFinance.Desktop.ViewModels;

public class MainViewModel : BaseViewModel
{
    /// <summary>
    /// Set through this field in the constructor, so the initial dashboard choice raises no change
    /// notification.
    /// </summary>
    private BaseViewModel _currentViewModel;
    private readonly DashboardViewModel _dashboardViewModel;
    private readonly TransactionViewModel _transactionViewModel;
    private readonly CategoryViewModel _categoryViewModel;
    private readonly SearchViewModel _searchViewModel;
    private readonly BudgetViewModel _budgetViewModel;
    private readonly ReportViewModel _reportViewModel;
    private readonly SettingsViewModel _settingsViewModel;

    public BaseViewModel CurrentViewModel
    {
        get => _currentViewModel;
        set => SetProperty(ref _currentViewModel, value);
    }

    public ICommand NavigateToDashboardCommand { get; }
    public ICommand NavigateToTransactionsCommand { get; }
    public ICommand NavigateToCategoriesCommand { get; }
    public ICommand NavigateToSearchCommand { get; }
    public ICommand NavigateToBudgetsCommand { get; }
    public ICommand NavigateToReportsCommand { get; }
    public ICommand NavigateToSettingsCommand { get; }

    public MainViewModel(
        DashboardViewModel dashboardViewModel,
        TransactionViewModel transactionViewModel,
        CategoryViewModel categoryViewModel,
        SearchViewModel searchViewModel,
        BudgetViewModel budgetViewModel,
        ReportViewModel reportViewModel,
        SettingsViewModel settingsViewModel)
    {
        _dashboardViewModel = dashboardViewModel;
        _transactionViewModel = transactionViewModel;
        _categoryViewModel = categoryViewModel;
        _searchViewModel = searchViewModel;
        _budgetViewModel = budgetViewModel;
        _reportViewModel = reportViewModel;
        _settingsViewModel = settingsViewModel;

        _currentViewModel = _dashboardViewModel;

        // Each lambda captures a readonly field, so every command always switches to the instance
        // injected here.
        NavigateToDashboardCommand = new RelayCommand(() => CurrentViewModel = _dashboardViewModel);
        NavigateToTransactionsCommand = new RelayCommand(() => CurrentViewModel = _transactionViewModel);
        NavigateToCategoriesCommand = new RelayCommand(() => CurrentViewModel = _categoryViewModel);
        NavigateToSearchCommand = new RelayCommand(() => CurrentViewModel = _searchViewModel);
        NavigateToBudgetsCommand = new RelayCommand(() => CurrentViewModel = _budgetViewModel);
        NavigateToReportsCommand = new RelayCommand(() => CurrentViewModel = _reportViewModel);
        NavigateToSettingsCommand = new RelayCommand(() => CurrentViewModel = _settingsViewModel);
    }
}
