/*
 * Shows where the local database file and attachments folder live, the database size, the
 * attachment file count and the last backup time, which is kept in a text file next to the
 * database. A backup copies the database, the attachments and a JSON metadata file into a
 * temporary folder and zips it to a path the user picks. A restore extracts a chosen archive to a
 * temporary folder, overwrites the database, replaces the attachments folder and then shuts the
 * application down. File work for both runs inside Task.Run, while dialogs and messages are shown
 * from the calling thread before and after it.
 */
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using HomeFinance.Desktop.Commands;

namespace HomeFinance.Desktop.ViewModels;

public class SettingsViewModel : BaseViewModel
{
    /// <summary>
    /// Both paths are built in the constructor under the LocalApplicationData\HomeFinance folder.
    /// </summary>
    private string _databasePath;
    private string _attachmentsPath;
    /// <summary>
    /// Size in bytes; DatabaseSizeFormatted turns it into text.
    /// </summary>
    private long _databaseSize;
    private int _attachmentsCount;
    /// <summary>
    /// Stays null until the marker file holds a parseable date or a backup succeeds.
    /// </summary>
    private DateTime? _lastBackupDate;

    public string DatabasePath
    {
        get => _databasePath;
        set => SetProperty(ref _databasePath, value);
    }

    public string AttachmentsPath
    {
        get => _attachmentsPath;
        set => SetProperty(ref _attachmentsPath, value);
    }

    public long DatabaseSize
    {
        get => _databaseSize;
        set => SetProperty(ref _databaseSize, value);
    }

    public int AttachmentsCount
    {
        get => _attachmentsCount;
        set => SetProperty(ref _attachmentsCount, value);
    }

    public DateTime? LastBackupDate
    {
        get => _lastBackupDate;
        set => SetProperty(ref _lastBackupDate, value);
    }

    /// <summary>
    /// This is a computed property with no setter, so LoadDatabaseInfo raises its change
    /// notification by hand.
    /// </summary>
    public string DatabaseSizeFormatted => FormatFileSize(DatabaseSize);

    public ICommand CreateBackupCommand { get; }
    public ICommand RestoreBackupCommand { get; }
    public ICommand OpenDatabaseFolderCommand { get; }
    public ICommand OpenAttachmentsFolderCommand { get; }
    public ICommand RefreshInfoCommand { get; }

    public SettingsViewModel()
    {
        // Znajdź ścieżki
        var appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HomeFinance");
        _databasePath = Path.Combine(appDataPath, "HomeFinance.db");
        _attachmentsPath = Path.Combine(appDataPath, "Attachments");

        // All five commands take an object parameter and ignore it.
        CreateBackupCommand = new AsyncRelayCommand<object>(CreateBackupAsync);
        RestoreBackupCommand = new AsyncRelayCommand<object>(RestoreBackupAsync);
        // The database's folder is the app data folder; appDataPath is the fallback if
        // GetDirectoryName returns null.
        OpenDatabaseFolderCommand = new RelayCommand<object>(_ => OpenFolder(Path.GetDirectoryName(_databasePath) ?? appDataPath));
        OpenAttachmentsFolderCommand = new RelayCommand<object>(_ => OpenFolder(_attachmentsPath));
        RefreshInfoCommand = new RelayCommand<object>(_ => LoadDatabaseInfo());

        // Both loads run synchronously during construction.
        LoadDatabaseInfo();
        LoadLastBackupDate();
    }

    private void LoadDatabaseInfo()
    {
        try
        {
            // A missing database file is reported as size 0, not as an error.
            if (File.Exists(DatabasePath))
            {
                var fileInfo = new FileInfo(DatabasePath);
                DatabaseSize = fileInfo.Length;
                // Setting DatabaseSize does not notify the derived DatabaseSizeFormatted, so that
                // notification is raised here in both branches.
                OnPropertyChanged(nameof(DatabaseSizeFormatted));
            }
            else
            {
                DatabaseSize = 0;
                OnPropertyChanged(nameof(DatabaseSizeFormatted));
            }

            if (Directory.Exists(AttachmentsPath))
            {
                // Counts every file in every subfolder, not just the top level.
                var files = Directory.GetFiles(AttachmentsPath, "*.*", SearchOption.AllDirectories);
                AttachmentsCount = files.Length;
            }
            else
            {
                AttachmentsCount = 0;
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Błąd podczas ładowania informacji o bazie danych:\n{ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void LoadLastBackupDate()
    {
        try
        {
            // The marker file sits in the database's folder; with an empty fallback, Path.Combine
            // yields a path relative to the current directory.
            var backupInfoPath = Path.Combine(Path.GetDirectoryName(DatabasePath) ?? "", "last_backup.txt");
            if (File.Exists(backupInfoPath))
            {
                var dateText = File.ReadAllText(backupInfoPath);
                // Unparseable content leaves LastBackupDate unchanged, and any I/O exception is
                // swallowed.
                if (DateTime.TryParse(dateText, out var date))
                {
                    LastBackupDate = date;
                }
            }
        }
        catch
        {
            // Ignoruj błędy
        }
    }

    private void SaveLastBackupDate()
    {
        try
        {
            var backupInfoPath = Path.Combine(Path.GetDirectoryName(DatabasePath) ?? "", "last_backup.txt");
            // The round-trip "O" format keeps the full timestamp, which DateTime.TryParse reads
            // back in LoadLastBackupDate.
            File.WriteAllText(backupInfoPath, DateTime.Now.ToString("O"));
            LastBackupDate = DateTime.Now;
        }
        catch
        {
            // Ignoruj błędy
        }
    }

    private async Task CreateBackupAsync(object? parameter)
    {
        // Both filters produce the same zip format; only the extension differs.
        var saveDialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "Backup Files (*.hfbackup)|*.hfbackup|ZIP Files (*.zip)|*.zip",
            FileName = $"HomeFinance_Backup_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.hfbackup",
            Title = "Zapisz kopię zapasową"
        };

        if (saveDialog.ShowDialog() == true)
        {
            try
            {
                // Copying and zipping run off the calling thread. DatabaseSize and
                // AttachmentsCount are read inside the lambda as the last LoadDatabaseInfo left
                // them.
                await Task.Run(() =>
                {
                    // A Guid suffix gives each run its own staging folder.
                    var tempPath = Path.Combine(Path.GetTempPath(), "HomeFinance_Backup_" + Guid.NewGuid());
                    Directory.CreateDirectory(tempPath);

                    try
                    {
                        // Skopiuj bazę danych
                        if (File.Exists(DatabasePath))
                        {
                            // If the database file is missing it is skipped, and
                            // RestoreBackupAsync later rejects an archive without it.
                            File.Copy(DatabasePath, Path.Combine(tempPath, "HomeFinance.db"), true);
                        }

                        // Skopiuj załączniki
                        if (Directory.Exists(AttachmentsPath))
                        {
                            var attachmentsTempPath = Path.Combine(tempPath, "Attachments");
                            CopyDirectory(AttachmentsPath, attachmentsTempPath);
                        }

                        // Zapisz metadane
                        var backupInfo = new
                        {
                            BackupDate = DateTime.Now,
                            DatabaseSize = DatabaseSize,
                            AttachmentsCount = AttachmentsCount,
                            Version = "1.0"
                        };
                        // This metadata is written into the archive, but RestoreBackupAsync does
                        // not read it.
                        var infoJson = JsonSerializer.Serialize(backupInfo, new JsonSerializerOptions { WriteIndented = true });
                        File.WriteAllText(Path.Combine(tempPath, "backup_info.json"), infoJson);

                        // Utwórz ZIP
                        if (File.Exists(saveDialog.FileName))
                        {
                            // ZipFile.CreateFromDirectory throws if the destination file already
                            // exists, so an existing file at the chosen path is removed first.
                            File.Delete(saveDialog.FileName);
                        }

                        // The staging folder itself is not included, so the archive root holds
                        // HomeFinance.db, Attachments and backup_info.json, which is the layout
                        // RestoreBackupAsync expects.
                        System.IO.Compression.ZipFile.CreateFromDirectory(tempPath, saveDialog.FileName);
                    }
                    finally
                    {
                        // The staging folder is removed even when copying or zipping fails; the
                        // exception still reaches the outer catch through the await.
                        if (Directory.Exists(tempPath))
                        {
                            Directory.Delete(tempPath, true);
                        }
                    }
                });

                // Reached only if the Task.Run work completed without throwing.
                SaveLastBackupDate();
                MessageBox.Show($"Kopia zapasowa została utworzona pomyślnie:\n{saveDialog.FileName}", "Sukces", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas tworzenia kopii zapasowej:\n{ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private async Task RestoreBackupAsync(object? parameter)
    {
        var result = MessageBox.Show(
            "Przywrócenie kopii zapasowej nadpisze wszystkie aktualne dane!\n\nCzy chcesz kontynuować?",
            "Ostrzeżenie",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        // Any answer other than Yes aborts before a file is chosen.
        if (result != MessageBoxResult.Yes)
            return;

        var openDialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Backup Files (*.hfbackup)|*.hfbackup|ZIP Files (*.zip)|*.zip",
            Title = "Wybierz kopię zapasową do przywrócenia"
        };

        if (openDialog.ShowDialog() == true)
        {
            try
            {
                await Task.Run(() =>
                {
                    var tempPath = Path.Combine(Path.GetTempPath(), "HomeFinance_Restore_" + Guid.NewGuid());
                    Directory.CreateDirectory(tempPath);

                    try
                    {
                        // Rozpakuj backup
                        System.IO.Compression.ZipFile.ExtractToDirectory(openDialog.FileName, tempPath);

                        // Przywróć bazę danych
                        var dbPath = Path.Combine(tempPath, "HomeFinance.db");
                        if (File.Exists(dbPath))
                        {
                            // The live database is overwritten. When the file is absent, the throw
                            // happens before the attachments are touched, so they remain as they
                            // were.
                            File.Copy(dbPath, DatabasePath, true);
                        }
                        else
                        {
                            throw new Exception("Nieprawidłowa kopia zapasowa: brak pliku bazy danych.");
                        }

                        // Przywróć załączniki
                        var attachmentsBackupPath = Path.Combine(tempPath, "Attachments");
                        // If the archive has no Attachments folder, the current attachments are
                        // kept.
                        if (Directory.Exists(attachmentsBackupPath))
                        {
                            if (Directory.Exists(AttachmentsPath))
                            {
                                // Deleting before copying means attachments missing from the
                                // backup do not survive the restore.
                                Directory.Delete(AttachmentsPath, true);
                            }
                            CopyDirectory(attachmentsBackupPath, AttachmentsPath);
                        }
                    }
                    finally
                    {
                        if (Directory.Exists(tempPath))
                        {
                            Directory.Delete(tempPath, true);
                        }
                    }
                });

                // The info is refreshed, then the application is shut down once the user closes
                // the message.
                LoadDatabaseInfo();
                MessageBox.Show(
                    "Kopia zapasowa została przywrócona pomyślnie!\n\nAplikacja zostanie teraz zamknięta. Uruchom ją ponownie, aby zobaczyć przywrócone dane.",
                    "Sukces",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Błąd podczas przywracania kopii zapasowej:\n{ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private void OpenFolder(string folderPath)
    {
        try
        {
            if (Directory.Exists(folderPath))
            {
                // Opens the folder in Windows Explorer by passing its path as the argument.
                System.Diagnostics.Process.Start("explorer.exe", folderPath);
            }
            else
            {
                MessageBox.Show($"Folder nie istnieje:\n{folderPath}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Błąd podczas otwierania folderu:\n{ex.Message}", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void CopyDirectory(string sourceDir, string targetDir)
    {
        // CreateDirectory does nothing if the folder exists. Files with the same name are
        // overwritten, and subfolders are copied recursively.
        Directory.CreateDirectory(targetDir);

        foreach (var file in Directory.GetFiles(sourceDir))
        {
            var targetFile = Path.Combine(targetDir, Path.GetFileName(file));
            File.Copy(file, targetFile, true);
        }

        foreach (var dir in Directory.GetDirectories(sourceDir))
        {
            var targetSubDir = Path.Combine(targetDir, Path.GetFileName(dir));
            CopyDirectory(dir, targetSubDir);
        }
    }

    /// <summary>
    /// Divides by 1024 until the value is below 1024 or the unit reaches GB. For example, 1536
    /// gives "1.5 KB", 0 gives "0 B", and 5 TB stays in GB as "5120 GB".
    /// </summary>
    private string FormatFileSize(long bytes)
    {
        string[] sizes = { "B", "KB", "MB", "GB" };
        double len = bytes;
        int order = 0;
        while (len >= 1024 && order < sizes.Length - 1)
        {
            order++;
            len /= 1024;
        }
        return $"{len:0.##} {sizes[order]}";
    }
}
