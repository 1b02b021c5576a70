// The base of the charge screens' modal popups: a page pushed modally that slides up on showing and down before closing.
namespace CustomerApp.Views.Popups;

public class BaseModalPopupPage : ContentPage
{
    private const uint AnimationSpeed = 250;

    public void OnAppearingAnimation() => Content?.TranslateTo(0, 0, AnimationSpeed, Easing.SinOut);

    public Task OnDisAppearingAnimation() => Content?.TranslateTo(0, Height, AnimationSpeed, Easing.SinIn) ?? Task.CompletedTask;
}
