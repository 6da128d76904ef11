namespace HomeFinance.Desktop.Commands;

/// <summary>
/// Runs an asynchronous delegate without awaiting it; an exception that it throws reaches the
/// dispatcher.
/// </summary>
public class AsyncRelayCommand : RelayCommand
{
    public AsyncRelayCommand(Func<Task> execute, Func<bool>? canExecute = null)
        : base(async () => await execute(), canExecute)
    {
    }
}

public class AsyncRelayCommand<T> : RelayCommand<T>
{
    public AsyncRelayCommand(Func<T?, Task> execute, Func<T?, bool>? canExecute = null)
        : base(async parameter => await execute(parameter), canExecute)
    {
    }
}
