/*
 * Hides the Android soft keyboard for the current activity and then removes focus from that
 * activity's window. Any exception thrown along the way is caught and discarded, so callers never
 * see a failure.
 */
using Android.Content;
using Android.Views.InputMethods;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;

namespace DraleRen.Maui.Platforms
{
    public static class KeyboardHelper
    {
        public static void HideKeyboard()
        {
            try
            {
                var context = Microsoft.Maui.ApplicationModel.Platform.AppContext;
                var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                if (inputMethodManager != null)
                {
                    var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                    // When no view has focus, the token is null and the hide request is still sent
                    // with it.
                    var token = activity.CurrentFocus?.WindowToken;
                    inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);

                    // Clears focus on the window's root view, so no view stays focused once the
                    // keyboard is dismissed.
                    activity.Window.DecorView.ClearFocus();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
