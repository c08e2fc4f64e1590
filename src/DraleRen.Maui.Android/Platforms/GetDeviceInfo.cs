/*
 * Reads the Android secure-settings device identifier through the application context's content
 * resolver and returns it as a string.
 */
using Android.App;
using Android.Content;
using Android.Provider;

namespace DraleRen.Maui.Platforms
{
    public static class GetDeviceInfo
    {
        public static string GetDeviceID()
        {
            var context = Android.App.Application.Context;
            return Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
