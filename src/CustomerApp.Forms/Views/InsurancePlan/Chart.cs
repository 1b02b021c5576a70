/*
 * Keeps a chart's width, height and an untyped theme object, all set once by the constructor.
 */
namespace CustomerApp.Views.InsurancePlan
{
    class Chart
    {
        int width;
        int height;
        object theme;
        public Chart(int width, int height, object theme)
        {
            this.width = width;
            this.height = height;
            this.theme = theme;
        }
    }
}
