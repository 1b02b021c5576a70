/*
 * Names a fixed lowercase code string for each of six gift items.
 */
namespace CustomerApp.Constants
{
	public class GiftCodeConstants
	{
		public const string WaterBottle = "waterbottle";
		public const string CoffeeCup = "coffeecup";
		public const string JuteBag = "jutebag";
		public const string KidsBank = "kidsbank";
		public const string Sunglasses = "sunglasses";
		public const string RfidCase = "rfidcase";
	}
}
