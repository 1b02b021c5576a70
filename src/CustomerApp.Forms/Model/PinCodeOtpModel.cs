
/*
 * Request shapes for PIN and OTP flows. ForGetPin, RegisPin and CheckPin each pair a username, a
 * PIN value, an access token and device details. The OTP models carry phone numbers and OTP
 * references, and UpdateUserPINModel combines old and new PINs with the OTP value and reference.
 */
namespace CustomerApp.Model
{
    class ForGetPin
    {
        public string username { get; set; }
        /// <summary>
        /// ForGetPin names its PIN field newpin_password, while RegisPin and CheckPin use
        /// pin_password.
        /// </summary>
        public string newpin_password { get; set; }
        public string accessToken { get; set; }
        public DeviceInformation DeviceInfo { get; set; }
    }

    class RegisPin
    {
        public string username { get; set; }
        public string pin_password { get; set; }
        public string accessToken { get; set; }
        public DeviceInformation DeviceInfo { get; set; }
    }

    class CheckPin
    {
        public string username { get; set; }
        public string pin_password { get; set; }
        public string accessToken { get; set; }
        public DeviceInformation DeviceInfo { get; set; }
    }

    public class OTPFlag
    {
        public bool Flag { get; set; }
    }

    class Verify_OTP_MODEL
    {
        public string OTP { get; set; }
        public string REF { get; set; }
        public string PhoneNumber { get; set; }
        public string AccessToken { get; set; }
        public string OtpRef { get; set; }
        public string OtpValue { get; set; }
        public string OldPIN { get; set; }
        public string NewPIN { get; set; }

        public Verify_OTP_MODEL CloneObject()
        {
            // MemberwiseClone makes a shallow copy. Since every field is an immutable string,
            // changing the copy's fields leaves the original untouched.
            return (Verify_OTP_MODEL)this.MemberwiseClone();
        }
    }

    class SEND_OTP_MODEL
    {
        public string PhoneNumber { get; set; }
        public string Application { get; set; }
        public string JobType { get; set; }
        public string UserNameSend { get; set; }

        public SEND_OTP_MODEL CloneObject()
        {
            // The same shallow copy applies here; all four fields are strings, so the clone can be
            // edited without affecting the source.
            return (SEND_OTP_MODEL)this.MemberwiseClone();
        }
    }

    class UpdateUserPINModel
    {
        public string APP_CODE { get; set; }
        public string AccessToken { get; set; }
        public string NewPIN { get; set; }
        public string OldPIN { get; set; }
        public string OtpValue { get; set; }
        public string OtpRef { get; set; }
        public string FlagType { get; set; }
        public string UserId { get; set; }
    }
}
