/*
 * Keeps the server base URL and the user name in MAUI Preferences, keyed by property name. Both
 * read as an empty string when unset.
 */
namespace DraleRen.Maui.Classes
{
    public static class Settings
    {
        public static string BaseUrl
        {
            get { return Preferences.Get(nameof(BaseUrl), string.Empty); }
            set { Preferences.Set(nameof(BaseUrl), value); }
        }

        public static string Name
        {
            get { return Preferences.Get(nameof(Name), string.Empty); }
            set { Preferences.Set(nameof(Name), value); }
        }
    }
}
