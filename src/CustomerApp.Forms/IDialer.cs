/*
 * Declares a single makeCall method that takes the number as a string.
 */
namespace CustomerApp
{
    public interface IDialer
    {
        void makeCall(string number);
    }
}
