/*
 * Starts the app on a navigation stack rooted at LoginPage.
 */
using DraleRen.Maui.Pages;

namespace DraleRen.Maui;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();

        MainPage = new NavigationPage(new LoginPage());
    }
}
