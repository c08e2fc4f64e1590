/*
 * Code-behind that only loads the users page's XAML.
 */
namespace DraleRen.Maui.Pages;

public partial class UsersPage : ContentPage
{
    public UsersPage()
    {
        InitializeComponent();
    }
}
