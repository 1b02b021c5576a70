// Secure storage read and written synchronously, as the dealer app's SecurityService needs it.
namespace CustomerApp.SecureStorage;

public interface ICustomSecureStorage
{
    string? Get(string key);
    void Set(string key, string value);
    void RemoveAll();
}

public class CustomSecureStorage : ICustomSecureStorage
{
    private readonly ISecureStorage _storage = Microsoft.Maui.Storage.SecureStorage.Default;

    public string? Get(string key) => _storage.GetAsync(key).GetAwaiter().GetResult();

    public void Set(string key, string value) => _storage.SetAsync(key, value).GetAwaiter().GetResult();

    public void RemoveAll() => _storage.RemoveAll();
}
