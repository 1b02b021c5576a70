/*
 * Declares a paired StartNotiConfig and StopNotiConfig, both with no arguments and no return
 * value.
 */
namespace CustomerApp.PublicClass
{
    public interface IStartNotiConfig
    {
        void StartNotiConfig();
        void StopNotiConfig();
    }
}
