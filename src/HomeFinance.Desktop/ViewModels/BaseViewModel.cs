using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HomeFinance.Desktop.ViewModels;

/// <summary>
/// Change notification for the view models, and an error text that a screen can show.
/// </summary>
public abstract class BaseViewModel : INotifyPropertyChanged
{
    private string? _errorMessage;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string? ErrorMessage
    {
        get => _errorMessage;
        private set => SetProperty(ref _errorMessage, value);
    }

    /// <summary>
    /// Raises PropertyChanged only when the value changes, and tells whether it did.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void SetError(string message) => ErrorMessage = message;

    protected void ClearError() => ErrorMessage = null;
}
