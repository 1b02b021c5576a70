// Missing own types: the API envelopes and request bodies that publicClassApi and the screens send and read.
namespace CustomerApp.Model
{
    public class HPLGatewayResponse
    {
        public bool Status { get; set; }
        public string Output { get; set; }
        public string TextError { get; set; }
    }

    public class ProcessResult
    {
        public bool Successed { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ProcessResultObj<T>
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public T Data { get; set; }
    }

    public class CustomerToken
    {
        public string Token { get; set; }
    }

    public class PolicyToken
    {
        public string Token { get; set; }
        public string CustomerToken { get; set; }
    }

    public class DocumentToken
    {
        public string Token { get; set; }
    }

    public class CheckPaymentTran_Param
    {
        public string OrderRef { get; set; }
    }

    public class CustomerIdData<T>
    {
        public T CustomerId { get; set; }
        public CustomerIdData(T customerId) { CustomerId = customerId; }
    }

    public class UserIdData<T>
    {
        public T UserId { get; set; }
        public UserIdData(T userId) { UserId = userId; }
    }

    public class FileTokenData<T>
    {
        public T FileToken { get; set; }
        public FileTokenData(T fileToken) { FileToken = fileToken; }
    }

    public class TransactionTokenData<T>
    {
        public T TransactionToken { get; set; }
        public TransactionTokenData(T transactionToken) { TransactionToken = transactionToken; }
    }

    public class DeviceInformation
    {
        public string Platform { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string OSVersion { get; set; }
        public string DeviceId { get; set; }
        public string DeviceIdiom { get; set; }
        public string AppVersion { get; set; }
        public string AppBuildNo { get; set; }
    }
}

namespace CustomerApp.PublicClass
{
    public class BaseParameters<T>
    {
        public T Param1 { get; set; }
        public BaseParameters(T param1) { Param1 = param1; }
    }

    public class BaseParameters<T1, T2>
    {
        public T1 Param1 { get; set; }
        public T2 Param2 { get; set; }
        public BaseParameters(T1 param1, T2 param2) { Param1 = param1; Param2 = param2; }
    }
}
