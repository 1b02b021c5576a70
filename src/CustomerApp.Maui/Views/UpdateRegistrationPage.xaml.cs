/*
 * Registration update page whose registration entry uses a keyboard that capitalizes each
 * character as it is typed.
 */
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class UpdateRegistrationPage : BasePage
{
    public UpdateRegistrationPage(UpdateRegistrationViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        RegistrationInput.Entry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
    }
}
