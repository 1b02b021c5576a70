/*
 * Declares one awaitable Show call that takes a title, a message and a file path.
 */
using System.Threading.Tasks;

namespace CustomerApp.PublicClass
{
    public interface ITestShare
    {
        Task Show(string title, string message, string filePath);
    }
}
