// Closes the soft keyboard: the focused input on screen loses focus.
using CommunityToolkit.Maui.Core.Platform;

namespace CustomerApp.Services.UI;

public interface IUserInputService
{
    void HideKeyboard();
}

public class UserInputService : IUserInputService
{
    public void HideKeyboard()
    {
        if (Application.Current?.MainPage is { } page)
        {
            foreach (var root in page.Navigation.ModalStack.Prepend(page))
                Hide(root);
        }
    }

    private static void Hide(Element element)
    {
        if (element is InputView { IsFocused: true } input)
            input.HideKeyboardAsync();
        foreach (var child in element.LogicalChildren)
            Hide(child);
    }
}
