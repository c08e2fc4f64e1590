/*
 * Static navigation and popup helpers shared by the view models. Pages are created by class name
 * from DraleRen.Maui.Pages and pushed onto the NavigationPage that App sets as MainPage. Messages
 * are shown as Mopups popups. OnScanResult is a single callback slot that HomeViewModel fills
 * before it opens the scanner.
 */
using DraleRen.Maui.Pages;
using DraleRen.Maui.ViewModels;
using Mopups.Services;

namespace DraleRen.Maui.Classes
{
    public static class SystemResources
    {
        public static Action<string>? OnScanResult;

        static NavigationPage Navigation => (NavigationPage)Application.Current!.MainPage!;

        public static void GoToPage(string name, object? param)
        {
            // The name must be a class in DraleRen.Maui.Pages with a parameterless constructor. An
            // unknown name makes GetType return null, and CreateInstance then throws.
            var page = (Page)Activator.CreateInstance(Type.GetType($"DraleRen.Maui.Pages.{name}")!)!;
            if (param is List<MainObjects.SearchResponce> users)
            {
                param = new UsersViewModel { ItemsSource = new(users) };
            }
            if (param != null)
            {
                page.BindingContext = param;
            }
            // Not awaited, so the method returns before the push has finished.
            Navigation.PushAsync(page);
        }

        public static void GoToBack()
        {
            NavigateBack(true);
        }

        public static void NavigateBack(bool animated)
        {
            Navigation.PopAsync(animated);
        }

        public static Task ShowMessage(string title, string? message, bool? success)
        {
            return MopupService.Instance.PushAsync(new CustomAlertPage(title, message ?? string.Empty, success));
        }

        public static Task ShowErrorMessage(string? message)
        {
            return ShowMessage(string.Empty, message, false);
        }

        public static void ClosePopup()
        {
            MopupService.Instance.PopAsync();
        }
    }
}
