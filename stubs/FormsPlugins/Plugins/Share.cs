// Stand-in for Plugin.Share: what is shared goes to the phone's log.
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Stubs;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}

namespace Plugin.Share
{
    public class CrossShare
    {
        public static CrossShare Current { get; } = new CrossShare();

        public Task<bool> Share(ShareMessage message)
        {
            Phone.Do("share: " + string.Join(" ", new[] { message.Title, message.Text, message.Url }.Where(part => !string.IsNullOrEmpty(part))));
            return Task.FromResult(true);
        }
    }
}
