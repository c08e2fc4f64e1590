/*
 * Sets up the home page so tapping its content hides the on-screen keyboard and the hardware back
 * button does nothing.
 */
using DraleRen.Maui.Platforms;
using DraleRen.Maui.ViewModels;

namespace DraleRen.Maui.Pages;

public partial class HomePage : ContentPage
{
    public HomePage()
	{
		InitializeComponent();
        Loaded += (sender, args) =>
        {
            // If the page has no content when loaded, no tap handler is added.
            if(Content is not null)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    KeyboardHelper.HideKeyboard();
                };
                Content.GestureRecognizers.Add(tap);
            }
        };
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the press as handled, so the page isn't popped.
        return true;
    }
}
