/*
 * Runs a transaction form and list: the form fields (amount, description, category, date, type and
 * attachment) build create and update DTOs that go to the transaction service. After each
 * successful add, update or delete, the form is reset, the list and totals are reloaded, and an
 * attached dashboard view model, when present, is refreshed. Picking a row copies its values into
 * the form and turns on edit mode, which decides whether the add or the update command can run.
 * Changing the type reloads the categories, filtered to that type. Outcomes are reported through
 * message boxes, the error state and the optional logger.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HomeFinance.Core.Common;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using HomeFinance.Core.Services;
using HomeFinance.Desktop.Commands;
using HomeFinance.Desktop.Services;
using Microsoft.Win32;

namespace HomeFinance.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel for transaction management operations
    /// Handles CRUD operations for transactions and coordinates with other ViewModels
    /// </summary>
    public class TransactionViewModel : BaseViewModel
    {
        private readonly ITransactionService _transactionService;
        private readonly ICategoryService _categoryService;
        private readonly ExportService _exportService;
        /// <summary>
        /// Optional; every logging call goes through ?., so the view model works without a logger.
        /// </summary>
        private readonly ILoggingService? _loggingService;
        /// <summary>
        /// Optional; when null, the dashboard refresh after a change is skipped.
        /// </summary>
        private readonly DashboardViewModel? _dashboardViewModel;

        /// <summary>
        /// Row picked in the list; it is also the record that update and delete act on.
        /// </summary>
        private TransactionDto? _selectedTransaction;
        private decimal _amount;
        private string _description = string.Empty;
        private CategoryDto? _selectedCategory;
        /// <summary>
        /// Set to the current time when the view model is created, and reset to the current time
        /// again by ClearForm.
        /// </summary>
        private DateTime _date = DateTime.Now;
        /// <summary>
        /// Starts as Expense, the same value ClearForm restores, so the first category load lists
        /// expense categories.
        /// </summary>
        private TransactionType _selectedType = TransactionType.Expense;
        /// <summary>
        /// CanAddTransaction needs this false and CanUpdateTransaction needs it true, so add and
        /// update are never enabled together.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Path of the user's source file; on save it is copied and the copy's path is stored
        /// instead.
        /// </summary>
        private string? _attachmentPath;

        // Summary properties
        private decimal _totalIncome;
        private decimal _totalExpense;
        private decimal _balance;

        /// <summary>
        /// These totals are overwritten by CalculateSummary on every successful reload, so they
        /// always reflect the current Transactions list after a load.
        /// </summary>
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

        /// <summary>
        /// Cleared and refilled in place, so bindings keep observing the same instance.
        /// </summary>
        public ObservableCollection<TransactionDto> Transactions { get; } = new();
        /// <summary>
        /// Holds only the categories whose Type equals SelectedType.
        /// </summary>
        public ObservableCollection<CategoryDto> Categories { get; } = new();

        public TransactionDto? SelectedTransaction
        {
            get => _selectedTransaction;
            set
            {
                // SetProperty returns true only when the value changes, so picking the same row
                // again doesn't reload the form, and setting null (as ClearForm does) changes the
                // selection without touching the fields.
                if (SetProperty(ref _selectedTransaction, value) && value != null)
                {
                    LoadTransactionForEditing(value);
                }
            }
        }

        public decimal Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public CategoryDto? SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public TransactionType SelectedType
        {
            get => _selectedType;
            set
            {
                if (SetProperty(ref _selectedType, value))
                {
                    // Refills Categories for the new type; the call returns at its first await, so
                    // this setter finishes before the list is updated.
                    LoadCategoriesAsync();
                }
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set => SetProperty(ref _isEditing, value);
        }

        public string? AttachmentPath
        {
            get => _attachmentPath;
            set => SetProperty(ref _attachmentPath, value);
        }

        public System.Windows.Input.ICommand AddTransactionCommand { get; }
        public System.Windows.Input.ICommand UpdateTransactionCommand { get; }
        public System.Windows.Input.ICommand DeleteTransactionCommand { get; }
        public System.Windows.Input.ICommand CancelEditCommand { get; }
        public System.Windows.Input.ICommand RefreshCommand { get; }
        public System.Windows.Input.ICommand ExportToExcelCommand { get; }
        public System.Windows.Input.ICommand ExportToCsvCommand { get; }
        public System.Windows.Input.ICommand BrowseAttachmentCommand { get; }

        /// <summary>
        /// Constructor with optional dependencies for dependency injection
        /// </summary>
        public TransactionViewModel(
            ITransactionService transactionService,
            ICategoryService categoryService,
            ExportService exportService,
            DashboardViewModel? dashboardViewModel = null,
            ILoggingService? loggingService = null)
        {
            _transactionService = transactionService;
            _categoryService = categoryService;
            _exportService = exportService;
            _dashboardViewModel = dashboardViewModel;
            _loggingService = loggingService;

            // Add, update and delete are given validation predicates; the other commands are
            // created without one.
            AddTransactionCommand = new AsyncRelayCommand(AddTransactionAsync, CanAddTransaction);
            UpdateTransactionCommand = new AsyncRelayCommand(UpdateTransactionAsync, CanUpdateTransaction);
            DeleteTransactionCommand = new AsyncRelayCommand(DeleteTransactionAsync, CanDeleteTransaction);
            CancelEditCommand = new RelayCommand(CancelEdit);
            RefreshCommand = new AsyncRelayCommand(LoadTransactionsAsync);
            ExportToExcelCommand = new RelayCommand(ExportToExcel);
            ExportToCsvCommand = new RelayCommand(ExportToCsv);
            BrowseAttachmentCommand = new RelayCommand(BrowseAttachment);

            // Loads categories and then transactions; the task isn't awaited, so the constructor
            // returns before either load finishes.
            InitializeAsync();
        }

        /// <summary>
        /// Initialize data on startup
        /// </summary>
        private async Task InitializeAsync()
        {
            // Categories are loaded first, then transactions, one after the other rather than in
            // parallel.
            await LoadCategoriesAsync();
            await LoadTransactionsAsync();
        }

        /// <summary>
        /// Load categories from database
        /// </summary>
        private async Task LoadCategoriesAsync()
        {
            try
            {
                // Any earlier error message is cleared at the start of each category load.
                ClearError();
                var result = await _categoryService.GetAllAsync();
                if (result.IsSuccess && result.Data != null)
                {
                    Categories.Clear();
                    // All categories are fetched and filtered here; for example, with type Income,
                    // every category of type Expense is skipped.
                    foreach (var category in result.Data.Where(c => c.Type == SelectedType))
                    {
                        Categories.Add(category);
                    }

                    // Select first category if available
                    if (Categories.Any() && SelectedCategory == null)
                    {
                        // Only a null selection is replaced with the first entry; a category
                        // already chosen stays selected after the list is refilled.
                        SelectedCategory = Categories.First();
                    }
                }
                else
                {
                    // Errors are joined with commas; this branch also runs when the call succeeds
                    // but returns no data.
                    var errorMessages = string.Join(", ", result.Errors);
                    SetError($"Błąd ładowania kategorii: {errorMessages}");
                    _loggingService?.LogError("Failed to load categories: {Error}", errorMessages);
                }
            }
            catch (Exception ex)
            {
                SetError("Wystąpił nieoczekiwany błąd podczas ładowania kategorii");
                _loggingService?.LogError(ex, "Unexpected error loading categories");
            }
        }

        /// <summary>
        /// Load all transactions from database
        /// </summary>
        private async Task LoadTransactionsAsync()
        {
            // When loading fails, the current list and totals stay as they were, and the error is
            // shown and logged.
            try
            {
                var result = await _transactionService.GetAllAsync();
                if (result.IsSuccess && result.Data != null)
                {
                    // The collection is cleared and refilled rather than replaced, so bound views
                    // keep observing the same instance.
                    Transactions.Clear();
                    foreach (var transaction in result.Data)
                    {
                        Transactions.Add(transaction);
                    }

                    // Totals are recomputed only after the list has been fully rebuilt.
                    CalculateSummary();
                }
                else
                {
                    var errorMessages = string.Join(", ", result.Errors);
                    SetError($"Błąd ładowania transakcji: {errorMessages}");
                    _loggingService?.LogError("Failed to load transactions: {Error}", errorMessages);
                }
            }
            catch (Exception ex)
            {
                SetError("Wystąpił nieoczekiwany błąd podczas ładowania transakcji");
                _loggingService?.LogError(ex, "Unexpected error loading transactions");
            }
        }

        /// <summary>
        /// Calculate transaction summary (income, expense, balance)
        /// </summary>
        private void CalculateSummary()
        {
            // Example: rows of Income 1000, Expense 300 and Expense 200 give TotalIncome 1000,
            // TotalExpense 500 and Balance 500. Because expenses are subtracted, they are stored
            // as positive amounts. A row of any other type counts toward neither total.
            TotalIncome = Transactions
                .Where(t => t.Type == TransactionType.Income)
                .Sum(t => t.Amount);

            TotalExpense = Transactions
                .Where(t => t.Type == TransactionType.Expense)
                .Sum(t => t.Amount);

            // Uses the property values just assigned above.
            Balance = TotalIncome - TotalExpense;
        }

        /// <summary>
        /// Check if can add transaction (validation)
        /// </summary>
        private bool CanAddTransaction()
        {
            // Add needs non-edit mode, a positive amount, a non-blank description and a category;
            // for example, Amount 0 or a description made only of spaces disables it.
            return !IsEditing &&
                   Amount > 0 &&
                   !string.IsNullOrWhiteSpace(Description) &&
                   SelectedCategory != null;
        }

        /// <summary>
        /// Add new transaction
        /// </summary>
        private async Task AddTransactionAsync()
        {
            // Checked again because SelectedCategory is dereferenced below, both for the log entry
            // and for the DTO.
            if (SelectedCategory == null)
                return;

            try
            {
                ClearError();
                _loggingService?.LogInformation("Adding new transaction: Amount={Amount}, Category={Category}", 
                    Amount, SelectedCategory.Name);

                // Copy attachment to application directory if provided
                string? savedAttachmentPath = null;
                // The copy happens only when the path is non-blank and the file exists; otherwise
                // the transaction is saved with no attachment.
                if (!string.IsNullOrWhiteSpace(AttachmentPath) && File.Exists(AttachmentPath))
                {
                    try
                    {
                        var attachmentsDir = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "HomeFinance", "Attachments");
                        Directory.CreateDirectory(attachmentsDir);

                        // The timestamp prefix in yyyyMMdd_HHmmss form keeps copies of files with
                        // the same name apart. With overwrite set, a same-named copy made within
                        // the same second replaces the earlier one.
                        var fileName = $"{DateTime.Now:yyyyMMdd_HHmmss}_{Path.GetFileName(AttachmentPath)}";
                        savedAttachmentPath = Path.Combine(attachmentsDir, fileName);
                        File.Copy(AttachmentPath, savedAttachmentPath, overwrite: true);
                        _loggingService?.LogDebug("Attachment copied to: {Path}", savedAttachmentPath);
                    }
                    catch (Exception ex)
                    {
                        // Log warning but continue without attachment
                        _loggingService?.LogWarning(ex, "Failed to copy attachment");
                        System.Windows.MessageBox.Show(
                            $"Błąd podczas kopiowania załącznika: {ex.Message}",
                            "Ostrzeżenie",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Warning);
                    }
                }

                // Built from the current form values; the attachment field holds the path of the
                // copy, not the user's original file.
                var createDto = new CreateTransactionDto
                {
                    Type = SelectedType,
                    Amount = Amount,
                    Description = Description,
                    CategoryId = SelectedCategory.Id,
                    Date = Date,
                    AttachmentPath = savedAttachmentPath
                };

                // Failures reported by the service come back in result.Errors and are shown in the
                // else branch.
                var result = await _transactionService.CreateAsync(createDto);
                if (result.IsSuccess)
                {
                    _loggingService?.LogInformation("Transaction added successfully");
                    System.Windows.MessageBox.Show(
                        "Transakcja została dodana pomyślnie!",
                        "Sukces",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);

                    // The form is reset before the reload, and the dashboard refresh comes last so
                    // it sees the saved row.
                    ClearForm();
                    await LoadTransactionsAsync();

                    // Update dashboard if connected
                    if (_dashboardViewModel != null)
                    {
                        await _dashboardViewModel.RefreshAsync();
                    }
                }
                else
                {
                    // Errors are joined with newlines so that each one shows on its own line in
                    // the message box.
                    var errorMessage = string.Join("\n", result.Errors);
                    SetError($"Błąd: {errorMessage}");
                    _loggingService?.LogError("Failed to add transaction: {Errors}", errorMessage);
                    System.Windows.MessageBox.Show(
                        $"Błąd podczas dodawania transakcji:\n{errorMessage}",
                        "Błąd",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                SetError("Wystąpił nieoczekiwany błąd podczas dodawania transakcji");
                _loggingService?.LogError(ex, "Unexpected error adding transaction");
                System.Windows.MessageBox.Show(
                    $"Nieoczekiwany błąd: {ex.Message}",
                    "Błąd",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Check if can update transaction
        /// </summary>
        private bool CanUpdateTransaction()
        {
            // Update needs edit mode and a selected row, plus the same field checks as add.
            return IsEditing &&
                   SelectedTransaction != null &&
                   Amount > 0 &&
                   !string.IsNullOrWhiteSpace(Description) &&
                   SelectedCategory != null;
        }

        /// <summary>
        /// Update existing transaction
        /// </summary>
        private async Task UpdateTransactionAsync()
        {
            if (SelectedTransaction == null || SelectedCategory == null)
                return;

            // Copy attachment to application directory if changed
            string? savedAttachmentPath = SelectedTransaction.AttachmentPath;
            // Starts from the stored attachment path, so an unchanged or blank form path keeps it.
            // A new copy is made only when the form path is non-blank, differs from the stored
            // path and points to an existing file.
            if (!string.IsNullOrWhiteSpace(AttachmentPath) && AttachmentPath != SelectedTransaction.AttachmentPath && File.Exists(AttachmentPath))
            {
                try
                {
                    var attachmentsDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "HomeFinance", "Attachments");
                    Directory.CreateDirectory(attachmentsDir);

                    var fileName = $"{DateTime.Now:yyyyMMdd_HHmmss}_{Path.GetFileName(AttachmentPath)}";
                    savedAttachmentPath = Path.Combine(attachmentsDir, fileName);
                    File.Copy(AttachmentPath, savedAttachmentPath, overwrite: true);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(
                        $"Błąd podczas kopiowania załącznika: {ex.Message}",
                        "Ostrzeżenie",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                }
            }

            // The Id ties the update to the selected row; every other field comes from the form,
            // so changes to type and category are saved too.
            var updateDto = new UpdateTransactionDto
            {
                Id = SelectedTransaction.Id,
                Type = SelectedType,
                Amount = Amount,
                Description = Description,
                CategoryId = SelectedCategory.Id,
                Date = Date,
                AttachmentPath = savedAttachmentPath
            };

            var result = await _transactionService.UpdateAsync(updateDto);
            if (result.IsSuccess)
            {
                System.Windows.MessageBox.Show(
                    "Transakcja została zaktualizowana pomyślnie!",
                    "Sukces",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);

                // Same order as after an add: reset the form, reload the list, then refresh the
                // dashboard.
                ClearForm();
                await LoadTransactionsAsync();

                // Update dashboard if connected
                if (_dashboardViewModel != null)
                {
                    await _dashboardViewModel.RefreshAsync();
                }
            }
            else
            {
                var errorMessage = string.Join("\n", result.Errors);
                System.Windows.MessageBox.Show(
                    $"Błąd podczas aktualizacji transakcji:\n{errorMessage}",
                    "Błąd",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Check if can delete transaction
        /// </summary>
        private bool CanDeleteTransaction()
        {
            // Delete is allowed both in and out of edit mode, as long as a row is selected.
            return SelectedTransaction != null;
        }

        /// <summary>
        /// Delete transaction with confirmation
        /// </summary>
        private async Task DeleteTransactionAsync()
        {
            if (SelectedTransaction == null)
                return;

            // The confirmation shows the description and amount; any answer other than Yes leaves
            // the data untouched.
            var result = System.Windows.MessageBox.Show(
                $"Czy na pewno chcesz usunąć transakcję:\n{SelectedTransaction.Description} ({SelectedTransaction.Amount} PLN)?",
                "Potwierdzenie usunięcia",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Question);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                var deleteResult = await _transactionService.DeleteAsync(SelectedTransaction.Id);
                if (deleteResult.IsSuccess)
                {
                    System.Windows.MessageBox.Show(
                        "Transakcja została usunięta pomyślnie!",
                        "Sukces",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);

                    ClearForm();
                    await LoadTransactionsAsync();

                    // Update dashboard if connected
                    if (_dashboardViewModel != null)
                    {
                        await _dashboardViewModel.RefreshAsync();
                    }
                }
                else
                {
                    // Reads the single Error property, whereas add and update join the Errors
                    // list.
                    System.Windows.MessageBox.Show(
                        $"Błąd podczas usuwania transakcji:\n{deleteResult.Error}",
                        "Błąd",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Load transaction data into form for editing
        /// </summary>
        private void LoadTransactionForEditing(TransactionDto transaction)
        {
            // If the type differs, assigning SelectedType below starts a category reload from its
            // setter; the explicit reload further down then runs as well.
            IsEditing = true;
            Amount = transaction.Amount;
            Description = transaction.Description;
            Date = transaction.Date;
            SelectedType = transaction.Type;
            AttachmentPath = transaction.AttachmentPath;

            // Load categories for this transaction type
            LoadCategoriesAsync().ContinueWith(_ =>
            {
                // The continuation runs after the reload completes, so the matching item is
                // already in Categories. It may run off the UI thread, so the selection is
                // marshalled through the dispatcher. If no loaded category has the transaction's
                // id, SelectedCategory becomes null.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    SelectedCategory = Categories.FirstOrDefault(e => e.Id == transaction.CategoryId);
                });
            });
        }

        /// <summary>
        /// Cancel editing and clear form
        /// </summary>
        private void CancelEdit()
        {
            ClearForm();
        }

        /// <summary>
        /// Clear form to default values
        /// </summary>
        private void ClearForm()
        {
            // Leaving edit mode re-enables add. Setting SelectedTransaction to null clears the
            // selection without reloading the form, because its setter ignores null.
            IsEditing = false;
            Amount = 0;
            Description = string.Empty;
            Date = DateTime.Now;
            // Going back to Expense reloads categories only if the type changed; the call at the
            // end reloads them in every case.
            SelectedType = TransactionType.Expense;
            SelectedTransaction = null;
            AttachmentPath = null;
            LoadCategoriesAsync();
        }

        /// <summary>
        /// Browse for attachment file
        /// </summary>
        private void BrowseAttachment()
        {
            // The first filter entry lists image extensions plus PDF, and the second allows any
            // file, so the chosen file's type is not restricted.
            var dialog = new OpenFileDialog
            {
                Filter = "Obrazy (*.jpg;*.jpeg;*.png;*.pdf)|*.jpg;*.jpeg;*.png;*.pdf|Wszystkie pliki (*.*)|*.*",
                Title = "Wybierz plik załącznika"
            };

            if (dialog.ShowDialog() == true)
            {
                // Only the path is stored here; the file is copied when the transaction is saved.
                AttachmentPath = dialog.FileName;
            }
        }

        /// <summary>
        /// Export transactions to Excel
        /// </summary>
        private void ExportToExcel()
        {
            // The default file name carries today's date; cancelling the dialog exports nothing.
            var dialog = new SaveFileDialog
            {
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                FileName = $"Transakcje_{DateTime.Now:yyyyMMdd}.xlsx"
            };

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // Exports a list copy of the rows from the last successful load, so later
                    // changes to the collection don't affect the export.
                    _exportService.ExportToExcel(Transactions.ToList(), dialog.FileName);
                    System.Windows.MessageBox.Show(
                        "Eksport do Excel zakończony pomyślnie!",
                        "Sukces",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(
                        $"Błąd podczas eksportu: {ex.Message}",
                        "Błąd",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Export transactions to CSV
        /// </summary>
        private void ExportToCsv()
        {
            var dialog = new SaveFileDialog
            {
                Filter = "CSV Files (*.csv)|*.csv",
                FileName = $"Transakcje_{DateTime.Now:yyyyMMdd}.csv"
            };

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // Follows the same flow as the Excel export, with the CSV writer and the .csv
                    // extension.
                    _exportService.ExportToCsv(Transactions.ToList(), dialog.FileName);
                    System.Windows.MessageBox.Show(
                        "Eksport do CSV zakończony pomyślnie!",
                        "Sukces",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(
                        $"Błąd podczas eksportu: {ex.Message}",
                        "Błąd",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
            }
        }
    }
}
