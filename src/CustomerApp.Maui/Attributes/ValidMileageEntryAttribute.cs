/*
 * Checks an entered mileage (a nullable double) in three stages: it must be present, it must lie
 * between bounds taken from the validation context's Items (the previous-mileage item, if present,
 * overrides the minimum), and it must not be below the value of a named sibling property read by
 * reflection. With IsValuation set, it also fails when there is neither an initial-mileage item
 * nor a previous mileage.
 */
using CustomerApp.Resources.Strings;
using System.ComponentModel.DataAnnotations;

namespace CustomerApp.Attributes;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class ValidMileageEntryAttribute : ValidationAttribute
{
    /// <summary>
    /// Name of the property on the validated object whose value acts as a lower bound; it is looked
    /// up by reflection on each validation.
    /// </summary>
    public string PreviousMileagePropertyName { get; }
    public bool IsValuation { get; set; } = false;
    public bool IsAddAService { get; set; }

    public ValidMileageEntryAttribute(string previousMileagePropertyName)
    {
        PreviousMileagePropertyName = previousMileagePropertyName;
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Get current mileage
        var currentMileage = (double?)value;

        // Null means no number was entered, so the bound checks are skipped.
        if (!currentMileage.HasValue)
            return new ValidationResult(Labels.InvalidMileageNotNumeric);

        // Get min/max mileage based on dashboard vehicle
        var minMileage = validationContext.Items.TryGetValue(Constants.DataKeys.MinMileage, out var min) ? min : 0;
        // Item values stay typed as object and are cast to int in the comparison below; the
        // defaults are 0 and 999999.
        var maxMileage = validationContext.Items.TryGetValue(Constants.DataKeys.MaxMileage, out var max) ? max : 999999;

        // Get min mileage based on previous mileage if present
        if (validationContext.Items.ContainsKey(Constants.DataKeys.PreviousMileage))
        {
            // A previous-mileage item replaces any minimum: with MinMileage 5000 and
            // PreviousMileage 12000, an entry of 11000 fails.
            minMileage = validationContext.Items[Constants.DataKeys.PreviousMileage];
        }

        if (currentMileage < (int)minMileage || currentMileage > (int)maxMileage)
            return new ValidationResult(Labels.InvalidMileageMinMax);

        // Get previous mileage if present
        var initialMileagePresent = validationContext.Items.ContainsKey(Constants.DataKeys.InitialMileage);
        // If the named property does not exist, the lookup yields null, and the comparison on the
        // next line is then false.
        var previousMileage = (double?)validationContext.ObjectType.GetProperty(PreviousMileagePropertyName)?.GetValue(validationContext.ObjectInstance);
        if (currentMileage < previousMileage)
            return new ValidationResult(Labels.InvalidMileageMinMax);
        
        // Valuation-only rule: fails when there is no initial-mileage item and no previous
        // mileage, even if the entry is within range.
        if (IsValuation && !initialMileagePresent && previousMileage == null)
            return new ValidationResult(Labels.InvalidMileageMissingValuationMileage);

        return ValidationResult.Success;
    }
}
