// Stand-in for the Android types (Mono.Android) that the app calls. The system side of them (the Android
// ID, the focused view) is played by the phone stand-in in stubs/Device.
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public class Application : Content.Context
    {
        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) => Context = this;

        public static Content.Context Context { get; private set; }

        public virtual void OnCreate() { }
    }

    public class Activity : Content.Context
    {
        public Activity() => Window = new Views.Window(this);

        public Views.View CurrentFocus { get; internal set; }

        public Views.Window Window { get; }

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        internal void Launch() => OnCreate(null);
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string InputMethodService = "input_method";

        public ContentResolver ContentResolver { get; } = new();

        /// <summary>
        /// Only the input-method name gives a service here; every other name gives null, whereas
        /// Android returns the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == InputMethodService ? new Views.InputMethods.InputMethodManager() : null;
    }

    public class ContentResolver
    {
        internal readonly Dictionary<string, string> Secure = [];
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Content.ContentResolver resolver, string name) => resolver.Secure.GetValueOrDefault(name);
        }
    }
}

namespace Android.Views
{
    public class View(App.Activity activity)
    {
        public object WindowToken => activity;

        public void ClearFocus() => activity.CurrentFocus = null;
    }

    public class Window(App.Activity activity)
    {
        public View DecorView { get; } = new(activity);
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None }

    public class InputMethodManager
    {
        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
