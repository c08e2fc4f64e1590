/*
 * Code-behind for a XAML page that only loads its generated markup.
 */
namespace DraleRen.Maui.Pages;

public partial class TicketsPage : ContentPage
{
    public TicketsPage()
    {
        InitializeComponent();
    }
}
