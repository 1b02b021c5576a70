/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
namespace CustomerApp.Model
{
    class InsuranceDetailModel
    {
        public InsuranceDetailModel()
        {
        }
    }
}
