namespace HomeFinance.Desktop.Services;

/// <summary>
/// Writes log messages; messages are templates whose placeholders take the arguments in order.
/// </summary>
public interface ILoggingService
{
    void LogDebug(string message, params object?[] args);
    void LogInformation(string message, params object?[] args);
    void LogWarning(Exception exception, string message, params object?[] args);
    void LogError(string message, params object?[] args);
    void LogError(Exception exception, string message, params object?[] args);
}
