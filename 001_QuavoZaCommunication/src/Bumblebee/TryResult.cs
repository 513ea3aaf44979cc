/*
 * Pairs a success flag with a result value. The shared FailResult instance holds default(T) with
 * Success false, and its setters stay public, so it can be changed for every user of it.
 */
namespace QuavoZa.Communication.Bumblebee
{
    public class TryResult<T>
    {
        public bool Success { get; set; }
        public T Result { get; set; }

        public TryResult() { }

        public TryResult(T result, bool success)
        {
            Result = result;
            Success = success;
        }

        public static readonly TryResult<T> FailResult = new TryResult<T>(default(T), false);
    }
}
