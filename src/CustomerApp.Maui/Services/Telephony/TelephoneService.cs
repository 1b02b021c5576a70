// Opens the phone's dialler on a number.
namespace CustomerApp.Services.Telephony;

public interface ITelephoneService
{
    void DialNumber(string number);
}

public class TelephoneService : ITelephoneService
{
    public void DialNumber(string number)
    {
        if (PhoneDialer.Default.IsSupported)
        {
            PhoneDialer.Default.Open(number);
        }
    }
}
