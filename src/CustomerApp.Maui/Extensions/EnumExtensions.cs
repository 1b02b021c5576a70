/*
 * Converts between enum values and display text taken from their Description attributes, and uses
 * the member name when a member has no attribute. GetDescription goes from value to text by
 * reflecting on the value's field. GetEnumFromDescription goes back by scanning the enum's public
 * static fields.
 */
using System.ComponentModel;

namespace CustomerApp.Extensions;
public static class EnumExtensions
{
    public static string GetDescription<T>(this T enumObj)
        where T : struct, IConvertible
    {
        // The IConvertible constraint also admits non-enum structs such as int, and those get an
        // empty string.
        if (!typeof(T).IsEnum)
        {
            return string.Empty;
        }
        // An undefined value or a combination of flags turns into text such as "7" that names no
        // field. GetField then returns null, and that text is returned unchanged.
        var stringValue = enumObj.ToString() ?? string.Empty;
        var fieldInfo = enumObj.GetType().GetField(stringValue);
        if (fieldInfo != null)
        {
            if (fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attribArray && attribArray.Any())
            {
                stringValue = attribArray[0].Description;
            }
        }

        return stringValue;
    }

    public static T GetEnumFromDescription<T>(this string description) where T : Enum
    {
        var fields = typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        foreach (var field in fields)
        {
            // A member that has a Description attribute matches only its description, never its
            // name.
            if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
            {
                if (attribute.Description == description)
                {
                    return (T)field.GetValue(null);
                }
            }
            else
            {
                if (field.Name == description)
                {
                    return (T)field.GetValue(null);
                }
            }
        }
        // When nothing matches, the result is default(T), the enum's zero value, even if no member
        // has that value.
        return default;
    }
}
