/*
 * Declares GotoAppSetting with an optional isSetting string argument, so callers may leave it out.
 */
namespace CustomerApp.PublicClass
{
    public interface ICrossCommand
    {
        void GotoAppSetting(string isSetting="");
    }
}
