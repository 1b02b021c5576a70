/*
 * Another empty content view whose layout comes entirely from its XAML.
 */
namespace CustomerApp.Views.Components;

public partial class EmptyAvailableProductsView : ContentView
{
	public EmptyAvailableProductsView()
	{
		InitializeComponent();
	}
}
