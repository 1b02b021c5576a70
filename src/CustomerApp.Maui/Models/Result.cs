/*
 * Holds an API call outcome: either a value, or a success flag with an error kind and exception.
 * Implicit conversions let a method return a bare T as success and let callers test the result
 * directly in a condition.
 */
using CustomerApp.Enums;

namespace CustomerApp.Models;

public struct Result<T>
{
	public ApiErrorType ErrorType { get; }
	public Exception? Exception { get; }
	public bool Success { get; }

	public T? Value;

	/// <summary>
	/// Always sets Success to true, even when an error type or exception is passed.
	/// </summary>
	public Result(T value, ApiErrorType errorType = ApiErrorType.None, Exception? exception = null)
	{
		Value = value;
		Success = true;
		ErrorType = errorType;
		Exception = exception;
	}

	/// <summary>
	/// Value stays default, so a result built this way carries no payload.
	/// </summary>
	public Result(bool success, ApiErrorType errorType = ApiErrorType.None, Exception? exception = null)
	{
		Value = default;
		Success = success;
		ErrorType = errorType;
		Exception = exception;
	}

	public static implicit operator Result<T>(T result) => new (result);
	public static implicit operator bool(Result<T> result) => result.Success;
}
