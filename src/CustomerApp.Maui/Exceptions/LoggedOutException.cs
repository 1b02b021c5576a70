/*
 * Exception for a forced logout, with a default or caller-supplied message.
 */
namespace CustomerApp.Exceptions;

public class LoggedOutException : Exception
{
	public LoggedOutException() : base("User has been forcibly logged out") { }

	public LoggedOutException(string message) : base(message) { }
}
