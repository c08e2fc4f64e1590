/*
 * Code-behind that only loads the check-ins page's XAML.
 */
namespace DraleRen.Maui.Pages;

public partial class CheckinsPage : ContentPage
{
    public CheckinsPage()
    {
        InitializeComponent();
    }
}
