/*
 * A ScrollView subclass that adds no behaviour of its own.
 */
namespace CustomerApp.Controls
{
    public class UnsafeAreaScrollView : ScrollView
    {
        public UnsafeAreaScrollView()
        {
        }
    }
}
