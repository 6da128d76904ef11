using System.Collections.Generic;

namespace HomeFinance.Core.Common
{
    /// <summary>
    /// Success/failure outcome that carries error text instead of throwing; a failure may hold one
    /// message in Error or several in Errors.
    /// </summary>
    public class Result
    {
        public bool IsSuccess { get; protected set; }
        public bool IsFailure => !IsSuccess;
        public string? Error { get; protected set; }
        /// <summary>
        /// Starts as an empty list so enumerating it never meets null when the single-message
        /// constructor was used.
        /// </summary>
        public IEnumerable<string> Errors { get; protected set; } = new List<string>();

        protected Result(bool isSuccess, string? error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        /// <summary>
        /// Error stays null on this path, so callers reading only Error miss list-based failures.
        /// </summary>
        protected Result(bool isSuccess, IEnumerable<string> errors)
        {
            IsSuccess = isSuccess;
            Errors = errors;
        }

        public static Result Success() => new Result(true, (string?)null);
        public static Result Failure(string error) => new Result(false, error);
        public static Result Failure(IEnumerable<string> errors) => new Result(false, errors);
    }
}
