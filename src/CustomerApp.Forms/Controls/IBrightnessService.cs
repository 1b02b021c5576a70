/*
 * Declares a contract to set a float brightness factor and to read back the current brightness.
 */
namespace CustomerApp.Controls
{
    public interface IBrightnessService
    {
        void SetBrightness(float factor);

        float GetCurrentBrightness();
    }
}
