/*
 * Counterpart of Result without a value: it reports success, an error kind and an exception. It
 * converts implicitly to bool, so callers can check it directly in a condition.
 */
using CustomerApp.Enums;

namespace CustomerApp.Models;

public struct Status
{
	public ApiErrorType ErrorType { get; }
	public Exception? Exception { get; }
	public bool Success { get; }

	public Status(bool success, ApiErrorType errorType = ApiErrorType.None, Exception? exception = null)
	{
		Success = success;
		ErrorType = errorType;
		Exception = exception;
	}

	public static implicit operator bool(Status status) => status.Success;
}
