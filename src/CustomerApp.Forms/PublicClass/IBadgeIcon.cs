/*
 * Declares setting a badge to an integer count and clearing that badge.
 */
namespace CustomerApp.PublicClass
{
    public interface IBadgeIcon
    {
        void SetBadge(int num);
        void ClearBadge();
    }
}
