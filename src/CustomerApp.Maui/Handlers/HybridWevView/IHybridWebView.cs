// The hybrid web view's contract with its handler.
namespace CustomerApp.Handlers.HybridWevView;

public interface IHybridWebView : IWebView
{
    string DocumentStart { get; }
    string DocumentEnd { get; }
    void InvokeAction(string action);
}
