/*
 * Reads a named JSON property as text, giving an empty string when the property is missing.
 */
using Newtonsoft.Json.Linq;

namespace CustomerApp.Extensions;

public static class StringExtensions
{
    public static string GetStringIfExists(this JObject action, string title) => action[title]?.ToString() ?? string.Empty;
}
