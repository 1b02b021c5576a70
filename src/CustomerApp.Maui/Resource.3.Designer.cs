// The Android style ids MainActivity applies that the generated Resource pieces lack (new ids in an unused type block).
namespace CustomerApp
{
	public partial class Resource
	{
		public partial class Style
		{
			public const int DarkNoTitle = 0x7f150000;
			public const int LightNoTitle = 0x7f150001;
		}
	}
}
