// Contract of ConfigService, read off its implementation's public members.

namespace CustomerApp.Services.ConfigService;

public interface IConfigService
{
    Task<string> GetStringAsync(string key);
    string GetString(string key);
    Task<double> GetNumberAsync(string key);
    Task<bool> GetBoolAsync(string key);
    bool IsBetaTester();
}
