/*
 * Describes a snackbar message; heading and type are required, the body is optional.
 */
using CustomerApp.Enums;

namespace CustomerApp.Models;

public class SnackbarParameters
{
	public required string Heading { get; set; }
	public string? Body { get; set; }
	public required SnackbarType Type { get; set; }
}
