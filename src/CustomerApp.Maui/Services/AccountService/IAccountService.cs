// Contract of AccountService, read off its implementation's public members.
using CustomerApp.Models;

namespace CustomerApp.Services.AccountService;

public interface IAccountService
{
    Task<Status> ForgotPasswordAsync(string email);
    Task<Status> ChangePasswordAsync();
}
