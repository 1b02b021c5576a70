/*
 * Holds Android resource ids as integer constants with missing-doc warning 1591 suppressed; Xml's
 * static constructor calls ResourceIdManager.UpdateIdValues, and private constructors stop
 * instantiation.
 */
#pragma warning disable 1591

namespace CustomerApp
{

	public partial class Resource
	{
		
		public partial class Styleable
		{
			
			private Styleable()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7F0E0000
			public const int image_share_filepaths = 2131951616;
			
			// aapt resource value: 0x7F0E0001
			public const int microsoft_maui_essentials_fileprovider_file_paths = 2131951617;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
