/*
 * Represents the outcome of an operation as a success flag plus failure messages, and the generic
 * subclass adds a value in Data. Instances come only from the static Success and Failure
 * factories, because every constructor is protected or private.
 */
using System.Collections.Generic;

namespace HomeFinance.Core.Common
{
    public class Result
    {
        public bool IsSuccess { get; protected set; }
        public bool IsFailure => !IsSuccess;
        /// <summary>
        /// Null on success, and also null on failures built from a list of messages, since only the
        /// single-message constructor sets it.
        /// </summary>
        public string? Error { get; protected set; }
        /// <summary>
        /// Holds every failure message, also the single one given to Error; empty on success.
        /// </summary>
        public IEnumerable<string> Errors { get; protected set; } = new List<string>();

        protected Result(bool isSuccess, string? error)
        {
            IsSuccess = isSuccess;
            Error = error;
            if (error != null)
            {
                Errors = new List<string> { error };
            }
        }

        protected Result(bool isSuccess, IEnumerable<string> errors)
        {
            IsSuccess = isSuccess;
            Errors = errors;
        }

        /// <summary>
        /// The cast selects the single-message constructor, because a bare null would match both
        /// overloads.
        /// </summary>
        public static Result Success() => new Result(true, (string?)null);
        public static Result Failure(string error) => new Result(false, error);
        public static Result Failure(IEnumerable<string> errors) => new Result(false, errors);
    }

    /// <summary>
    /// Result that carries a value in Data on success.
    /// </summary>
    public class Result<T> : Result
    {
        public T? Data { get; private set; }

        private Result(bool isSuccess, T? data, string? error) : base(isSuccess, error)
        {
            Data = data;
        }

        private Result(IEnumerable<string> errors) : base(false, errors)
        {
        }

        public static Result<T> Success(T data) => new Result<T>(true, data, null);
        /// <summary>
        /// The new keyword hides the base factory so callers get a Result&lt;T&gt;, with Data left
        /// at default.
        /// </summary>
        public static new Result<T> Failure(string error) => new Result<T>(false, default, error);
        public static new Result<T> Failure(IEnumerable<string> errors) => new Result<T>(errors);
    }
}
