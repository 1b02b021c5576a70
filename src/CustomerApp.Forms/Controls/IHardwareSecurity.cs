/*
 * Declares two boolean checks for an implementation to answer: IsJailBreaked and IsInEmulator.
 */
namespace CustomerApp.Controls
{
    public interface IHardwareSecurity
    {
        bool IsJailBreaked();
        bool IsInEmulator();

    }
}
