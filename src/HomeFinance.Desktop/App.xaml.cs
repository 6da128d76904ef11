using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using FluentValidation;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Repositories;
using HomeFinance.Core.Services;
using HomeFinance.Core.Validators;
using HomeFinance.Desktop.Services;
using HomeFinance.Desktop.ViewModels;
using HomeFinance.Desktop.Views;
using HomeFinance.Infrastructure.Data;
using HomeFinance.Infrastructure.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace HomeFinance.Desktop;

/// <summary>
/// Joins the program: the SQLite file HomeFinance.db under LocalApplicationData/HomeFinance,
/// repositories, validators, services and singleton view models, then opens the main window.
/// </summary>
public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Amounts are typed and shown in the system's culture (12,50 in Polish), and a TextBox
        // keeps a separator that does not convert yet.
        FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        base.OnStartup(e);
        DispatcherUnhandledException += OnDispatcherUnhandledException;

        var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HomeFinance");
        Directory.CreateDirectory(dataFolder);

        var services = new ServiceCollection();
        // Without pooling each connection closes when its call ends, so the writes leave the
        // -wal file for HomeFinance.db itself, the one file that backup copies and restore replaces.
        services.AddDbContextFactory<HomeFinanceDbContext>(options =>
            options.UseSqlite($"Data Source={Path.Combine(dataFolder, "HomeFinance.db")};Pooling=False"));
        services.AddLogging(logging => logging.AddDebug());

        services.AddSingleton<ITransactionRepository, TransactionRepository>();
        services.AddSingleton<ICategoryRepository, CategoryRepository>();
        services.AddSingleton<IBudgetRepository, BudgetRepository>();
        services.AddSingleton<IReportRepository, ReportRepository>();
        services.AddSingleton<IRecurringExpenseRepository, RecurringExpenseRepository>();

        services.AddSingleton<IValidator<CreateTransactionDto>, CreateTransactionDtoValidator>();
        services.AddSingleton<IValidator<UpdateTransactionDto>, UpdateTransactionDtoValidator>();
        services.AddSingleton<IValidator<CreateCategoryDto>, CreateCategoryDtoValidator>();
        services.AddSingleton<IValidator<UpdateCategoryDto>, UpdateCategoryDtoValidator>();
        services.AddSingleton<IValidator<CreateBudgetDto>, CreateBudgetDtoValidator>();
        services.AddSingleton<IValidator<UpdateBudgetDto>, UpdateBudgetDtoValidator>();
        services.AddSingleton<IValidator<CreateRecurringExpenseDto>, CreateRecurringExpenseDtoValidator>();
        services.AddSingleton<IValidator<UpdateRecurringExpenseDto>, UpdateRecurringExpenseDtoValidator>();
        services.AddSingleton<CreateReportDtoValidator>();
        services.AddSingleton<UpdateReportDtoValidator>();

        services.AddSingleton<ITransactionService, TransactionService>();
        services.AddSingleton<ICategoryService, CategoryService>();
        services.AddSingleton<IBudgetService, BudgetService>();
        services.AddSingleton<IReportService, ReportService>();
        services.AddSingleton<IRecurringExpenseService, RecurringExpenseService>();
        services.AddSingleton<ExportService>();
        services.AddSingleton<ILoggingService, LoggingService>();

        services.AddSingleton<DashboardViewModel>();
        services.AddSingleton<TransactionViewModel>();
        services.AddSingleton<CategoryViewModel>();
        services.AddSingleton<SearchViewModel>();
        services.AddSingleton<BudgetViewModel>();
        services.AddSingleton<ReportViewModel>();
        services.AddSingleton<SettingsViewModel>();
        services.AddSingleton<MainViewModel>();
        services.AddSingleton<MainWindow>();

        var provider = services.BuildServiceProvider();

        using (var context = provider.GetRequiredService<IDbContextFactory<HomeFinanceDbContext>>().CreateDbContext())
        {
            context.Database.EnsureCreated();
        }
        await provider.GetRequiredService<ICategoryService>().SeedDefaultCategoriesAsync();

        var mainViewModel = provider.GetRequiredService<MainViewModel>();
        await provider.GetRequiredService<DashboardViewModel>().RefreshAsync();

        var mainWindow = provider.GetRequiredService<MainWindow>();
        mainWindow.DataContext = mainViewModel;
        mainWindow.Show();
    }

    /// <summary>
    /// Shows the error, such as the store refusing to delete a category that transactions use,
    /// and lets the program go on; a failure before the main window opens ends the program.
    /// </summary>
    private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        MessageBox.Show($"Wystąpił błąd:\n{e.Exception.GetBaseException().Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        e.Handled = true;
        if (MainWindow == null) Shutdown();
    }
}
