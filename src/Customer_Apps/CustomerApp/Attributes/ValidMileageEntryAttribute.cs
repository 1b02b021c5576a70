using CustomerApp.Resources.Strings;
using System.ComponentModel.DataAnnotations;

namespace CustomerApp.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ValidMileageEntryAttribute : ValidationAttribute
{
    public string PreviousMileagePropertyName { get; }
    public bool IsValuation { get; set; } = false;

    public ValidMileageEntryAttribute(string previousMileagePropertyName)
    {
        PreviousMileagePropertyName = previousMileagePropertyName;
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Get current mileage
        var currentMileage = (double?)value;

        if (!currentMileage.HasValue)
            return new ValidationResult(Labels.InvalidMileageNotNumeric);

        // Get min/max mileage based on dashboard vehicle
        var minMileage = validationContext.Items[Constants.DataKeys.MinMileage];
        var maxMileage = validationContext.Items[Constants.DataKeys.MaxMileage];

        // Get min mileage based on previous mileage if present
        if (validationContext.Items.ContainsKey(Constants.DataKeys.PreviousMileage))
        {
            minMileage = validationContext.Items[Constants.DataKeys.PreviousMileage];
        }

        if (currentMileage < (int)minMileage || currentMileage > (int)maxMileage)
            return new ValidationResult(Labels.InvalidMileageMinMax);

        // Get previous mileage if present
        var initialMileagePresent = validationContext.Items.ContainsKey(Constants.DataKeys.InitialMileage);
        var previousMileage = (double?)validationContext.Items["PreviousMileage"];
        
        if (!initialMileagePresent && previousMileage == null)
            return new ValidationResult(Labels.InvalidMileageMissingValuationMileage);

        return ValidationResult.Success;
    }
}
