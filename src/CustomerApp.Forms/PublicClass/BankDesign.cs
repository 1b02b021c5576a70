// Missing member of PublicClassConvert: the card of one pay option (its icon and name), placed in the option grid by its index (2 columns on a phone, 3 on a tablet).
using CustomerApp.Model;
using Xamarin.Forms;

namespace CustomerApp.PublicClass
{
    public static partial class PublicClassConvert
    {
        public static View BankDesign(this BankModel bank, int index = 0)
        {
            int columns = Device.Idiom == TargetIdiom.Tablet ? 3 : 2;
            var card = new StackLayout { Padding = new Thickness(10), BackgroundColor = Color.White, StyleId = bank.PAY_OPTION };
            card.Children.Add(new Image { Source = (bank.PAY_OPTION ?? "").ToLower() + ".png", HeightRequest = 50 });
            card.Children.Add(new Label { Text = bank.DESCRIPTION, HorizontalTextAlignment = TextAlignment.Center });
            Grid.SetRow(card, index / columns);
            Grid.SetColumn(card, index % columns);
            return card;
        }
    }
}
