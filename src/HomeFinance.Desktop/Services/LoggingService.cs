/*
 * Passes each logging call unchanged to a typed logger, so every message is a template whose
 * placeholders are filled from args in order.
 */
using Microsoft.Extensions.Logging;

namespace HomeFinance.Desktop.Services;

/// <summary>
/// ILoggingService over Microsoft.Extensions.Logging; the start registers its Debug provider.
/// </summary>
public class LoggingService : ILoggingService
{
    private readonly ILogger<LoggingService> _logger;

    public LoggingService(ILogger<LoggingService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// params lets callers pass values directly, and each value fills the next placeholder: the
    /// template "Loaded {Count}" with 5 logs "Loaded 5".
    /// </summary>
    public void LogDebug(string message, params object?[] args) => _logger.LogDebug(message, args);

    public void LogInformation(string message, params object?[] args) => _logger.LogInformation(message, args);

    public void LogWarning(Exception exception, string message, params object?[] args) => _logger.LogWarning(exception, message, args);

    public void LogError(string message, params object?[] args) => _logger.LogError(message, args);

    /// <summary>
    /// The logger records the exception next to the message, apart from the template.
    /// </summary>
    public void LogError(Exception exception, string message, params object?[] args) => _logger.LogError(exception, message, args);
}
