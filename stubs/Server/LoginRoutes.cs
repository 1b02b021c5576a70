// Stand-in for the insurer's sign-in services: user/password, PIN (passcode), OTP by SMS, customer information.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace CustomerApp.Server
{
    public partial class Server
    {
        const int MaxPinFail = 5;

        // Checks a PIN; null when right, else the error, with force = the PIN is locked and the user must sign in again.
        string CheckPin(JsonObject c, string pin, out bool force)
        {
            force = false;
            if (S(c, "PIN") == null) return "ท่านยังไม่ได้ตั้งรหัส PIN";
            if (pin == S(c, "PIN")) { c["PIN_FAIL"] = 0; return null; }
            int n = ((int?)c["PIN_FAIL"] ?? 0) + 1;
            c["PIN_FAIL"] = n;
            if (n < MaxPinFail) return $"รหัส PIN ไม่ถูกต้อง (ครั้งที่ {n}/{MaxPinFail})";
            c["PIN_FAIL"] = 0;
            force = true;
            return "ท่านใส่รหัส PIN ผิดเกินจำนวนครั้งที่กำหนด กรุณาเข้าสู่ระบบใหม่อีกครั้ง";
        }
        static string PinRule(string pin) => pin != null && pin.Length == 6 && pin.All(char.IsDigit) ? null : "รหัส PIN ต้องเป็นตัวเลข 6 หลัก";
        JsonObject Token(JsonNode b) => Cust(new JsonObject { ["t"] = V(b, "CustomerToken") ?? V(b, "Token") });

        void MapLogin()
        {
            H("Loginad", b =>
            {
                string user = V(b, "username"), pass = V(b, "password");
                var c = Customers.FirstOrDefault(x => string.Equals(S(x, "USERNAME"), user, StringComparison.OrdinalIgnoreCase));
                if (c == null || S(c, "PASSWORD") != pass) return HsNo("ชื่อผู้ใช้งานหรือรหัสผ่านไม่ถูกต้อง");
                c["LAST_LOGIN"] = DateTime.Now.ToString("s");
                return HsOk(new { NAME_ID = S(c, "NAME_ID"), CUSTOMER_TYPE = S(c, "CUSTOMER_TYPE"), USERNAME = S(c, "USERNAME"), FULL_NAME = FullName(c) });
            });
            H("GetCustVerPending", b =>
            {
                var c = Cust(b);
                return string.IsNullOrEmpty(S(c, "VER_PENDING")) ? HsOk(false) : HsErr(S(c, "VER_PENDING"));
            });
            H("ThisUserHasPin", b => HsOk(S(Cust(b), "PIN") != null));
            H("CheckUserpin", b =>
            {
                var c = FindCust(new JsonObject { ["t"] = V(b, "accessToken") ?? V(b, "username") });
                if (c == null) return Hs(new { IsSuccess = false, UserStatusCode = "NF", ErrorMessage = "ไม่พบข้อมูลผู้ใช้งาน กรุณาเข้าสู่ระบบใหม่อีกครั้ง", Data = (string)null });
                var err = CheckPin(c, V(b, "pin_password"), out var force);
                return Hs(new { IsSuccess = err == null, UserStatusCode = err == null ? "OK" : force ? "NF" : "WP", ErrorMessage = err ?? "", Data = err == null ? S(c, "NAME_ID") : null });
            });

            G("RegisterPasscode", b =>
            {
                var c = Token(b);
                var pin = V(b, "Passcode");
                c["PIN"] = PinRule(pin) == null ? pin : throw new ApiError(PinRule(pin));
                c["PIN_FAIL"] = 0;
                return new { Successed = true };
            });
            G("UpdatePasscode", b =>
            {
                var c = Token(b);
                string pin = V(b, "Passcode"), newPin = V(b, "NewPasscode");
                if (newPin != null)
                {
                    var err = CheckPin(c, pin, out _);
                    if (err != null) throw new ApiError(err);
                    pin = newPin;
                }
                if (PinRule(pin) != null) throw new ApiError(PinRule(pin));
                c["PIN"] = pin;
                return new { Successed = true };
            });
            G("VerifyPasscode", b =>
            {
                var c = Token(b);
                var err = CheckPin(c, V(b, "Passcode"), out var force);
                return new { CustomerToken = err == null ? S(c, "NAME_ID") : null, ErrorMessage = err, ForceLogout = force };
            });
            G("VerifyAndSendOTPPasscode", b =>
            {
                var c = Token(b);
                var err = CheckPin(c, V(b, "Passcode"), out _);
                if (err != null) throw new ApiError(err);
                return new { CustomerToken = S(c, "NAME_ID"), OTPRef = SendOtp(S(c, "MOBILE"), S(c, "NAME_ID")) };
            });

            H("RequestCI", b =>
            {
                var c = Cust(b);
                return Hs(new { INFORMATION = new { NAME_ID = S(c, "NAME_ID"), TITLE = S(c, "TITLE"), NAME = S(c, "NAME"), SURNAME = S(c, "SURNAME"), CUSTOMER_NAME = FullName(c),
                    ID_CARD = S(c, "NATIONAL_ID"), SEX = S(c, "SEX"), BIRTH_DT = S(c, "BIRTH_DT"), BIRTH_DT_STR = ThaiDate(S(c, "BIRTH_DT")), MOBILE = S(c, "MOBILE"), MAIN_MOBILE = S(c, "MOBILE"),
                    EMAIL = S(c, "EMAIL"), ADDRESS = S(c, "ADDRESS"), LINE_ID = S(c, "LINE_ID"), FACEBOOK = S(c, "FACEBOOK"), OCCUPATION = S(c, "OCCUPATION"), ACTIVITY = S(c, "ACTIVITY") },
                    ACTIVITY = Arr(Db["interests"]).Select(i => new { LOOKUP_CODE = S(i, "LOOKUP_CODE"), DESCRIPTION = S(i, "DESCRIPTION"), FLAG = (S(c, "ACTIVITY") ?? "").Split(',').Contains(S(i, "DESCRIPTION")) ? "Y" : "N" }) });
            });
            H("OTPSendSMS", b =>
            {
                string phone = V(b, "PhoneNumber");
                if (phone == null || phone.Length != 10 || !phone.All(char.IsDigit)) return Hs(new { ProcessResult = new { Successed = false, ErrorMessage = "หมายเลขโทรศัพท์ไม่ถูกต้อง" }, ErrorMessage = "หมายเลขโทรศัพท์ไม่ถูกต้อง", Ref = (string)null });
                var c = Customers.FirstOrDefault(x => S(x, "MOBILE") == phone);
                return Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" }, ErrorMessage = "", Ref = SendOtp(phone, S(c, "NAME_ID")) });
            });
            H("OTPVerify", b =>
            {
                var err = UseOtp(V(b, "REF") ?? V(b, "OtpRef"), V(b, "OTP") ?? V(b, "OtpValue"));
                return Hs(Done(err == null, err ?? ""));
            });
            H("UpdateUserPINv2", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "AccessToken") });
                var err = UseOtp(V(b, "OtpRef"), V(b, "OtpValue"));
                if (err != null) return HsNo(err);
                string oldPin = V(b, "OldPIN"), newPin = V(b, "NewPIN");
                if (!string.IsNullOrEmpty(oldPin) && (err = CheckPin(c, oldPin, out _)) != null) return HsNo(err);
                if (PinRule(newPin) != null) return HsNo(PinRule(newPin));
                c["PIN"] = newPin;
                return HsOk("Update Success");
            });
        }
    }
}
