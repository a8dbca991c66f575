/*
 * Carries either a value or an error message from a call that can fail. Its constructors are
 * private, so instances come only from Success or Failure. After Failure, Value holds the default
 * of T; after Success, Error is null.
 */
namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin
{
    public class Result<T>
    {
        public bool IsSuccess { get; }
        public T Value { get; }
        public string Error { get; }

        private Result(T value)
        {
            IsSuccess = true;
            Value = value;
        }

        private Result(string error)
        {
            IsSuccess = false;
            Error = error;
        }

        public static Result<T> Success(T value) => new Result<T>(value);
        public static Result<T> Failure(string error) => new Result<T>(error);
    }
}
