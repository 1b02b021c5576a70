// The validation-context keys and mileage messages that ValidMileageEntryAttribute reads.
namespace CustomerApp.Constants
{
    public static class DataKeys
    {
        public const string MinMileage = "MinMileage";
        public const string MaxMileage = "MaxMileage";
        public const string PreviousMileage = "PreviousMileage";
        public const string InitialMileage = "InitialMileage";
    }
}

namespace CustomerApp.Resources.Strings
{
    public static class Labels
    {
        public const string InvalidMileageNotNumeric = "Please enter your mileage as a number";
        public const string InvalidMileageMinMax = "Please enter a mileage no lower than your previous mileage";
        public const string InvalidMileageMissingValuationMileage = "We need your current mileage to value your car";
    }
}
