// The validation and presentation attributes that the dealer app's view models and pages carry.
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace CustomerApp.Attributes;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class IsValidEmailAttribute : ValidationAttribute
{
    public override bool IsValid(object? value) =>
        value is not string email || string.IsNullOrEmpty(email) || Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class RequiredDateInThePastAttribute : ValidationAttribute
{
    public string? DateCompareProp { get; set; }
    public string? DateCompareError { get; set; }
    public string DateInFutureError { get; set; } = "The date cannot be in the future";

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not DateTime date)
            return new ValidationResult(ErrorMessage ?? "Please select a date");
        if (date.Date > DateTime.Today)
            return new ValidationResult(DateInFutureError);
        var compare = DateCompareProp is null ? null : validationContext.ObjectType.GetProperty(DateCompareProp)?.GetValue(validationContext.ObjectInstance) as DateTime?;
        return date.Date < compare?.Date ? new ValidationResult(DateCompareError) : ValidationResult.Success;
    }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class MoreDetailsRequiredAttribute(string conditionProperty) : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext) =>
        validationContext.ObjectType.GetProperty(conditionProperty)?.GetValue(validationContext.ObjectInstance) is true && string.IsNullOrWhiteSpace(value as string)
            ? new ValidationResult(ErrorMessage)
            : ValidationResult.Success;
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class RequiredWhenLoggedInAttribute(string loggedInProperty) : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext) =>
        validationContext.ObjectType.GetProperty(loggedInProperty)?.GetValue(validationContext.ObjectInstance) is true && string.IsNullOrWhiteSpace(value as string)
            ? new ValidationResult(ErrorMessage)
            : ValidationResult.Success;
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class ConfirmRegAttribute(string registrationProperty) : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        var expected = validationContext.ObjectType.GetProperty(registrationProperty)?.GetValue(validationContext.ObjectInstance) as string;
        static string Plain(string? reg) => (reg ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
        return Plain(value as string) != "" && Plain(value as string) == Plain(expected)
            ? ValidationResult.Success
            : new ValidationResult(ErrorMessage ?? "The registration does not match");
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class ModalPresentationAttribute : Attribute
{
    public bool WrapInNavigationPage { get; set; } = true;
}
