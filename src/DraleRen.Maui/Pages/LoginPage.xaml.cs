/*
 * Login page whose content, once the page has loaded, hides the on-screen keyboard when tapped.
 */
namespace DraleRen.Maui.Pages;

public partial class LoginPage : ContentPage
{
    public LoginPage()
    {
        InitializeComponent();

        this.Loaded += (sender, args) =>
        {
            // If the page has no content at load, no tap handler is ever attached.
            if (this.Content != null)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    DraleRen.Maui.Platforms.KeyboardHelper.HideKeyboard();
                };
                this.Content.GestureRecognizers.Add(tap);
            }
        };
    }
}
