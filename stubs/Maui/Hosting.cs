// Stand-in for MAUI's Hosting and Android start (MauiApp, MauiApplication, MauiAppCompatActivity) and
// for the Essentials members that the app calls (Platform, Permissions, Preferences, FileSystem).
using System.Text.Json;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Hosting
{
    public class MauiApp
    {
        internal Func<Controls.Application> CreateApplication;

        public static MauiAppBuilder CreateBuilder() => new();
    }

    public class MauiAppBuilder
    {
        internal Func<Controls.Application> CreateApplication;

        public MauiApp Build() => new() { CreateApplication = CreateApplication };
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : Application, new()
        {
            builder.CreateApplication = () => new TApp();
            return builder;
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication(IntPtr handle, JniHandleOwnership ownership) : Android.App.Application(handle, ownership)
    {
        public Controls.Application Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate() => Application = CreateMauiApp().CreateApplication();
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState) => ApplicationModel.Platform.CurrentActivity = this;
    }
}

namespace Microsoft.Maui.Platform
{
    // Named by KeyboardHelper's usings; the app calls nothing in it.
    static class Namespace { }
}

namespace Microsoft.Maui.Controls.Platform
{
    // Named by KeyboardHelper's usings; the app calls nothing in it.
    static class Namespace { }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Android.Content.Context AppContext => Android.App.Application.Context;

        public static Android.App.Activity CurrentActivity { get; internal set; }
    }

    public enum PermissionStatus { Denied, Granted }

    // The phone grants every permission that the app asks for.
    public static class Permissions
    {
        public class Camera { }

        public static Task<PermissionStatus> RequestAsync<TPermission>() => Task.FromResult(PermissionStatus.Granted);
    }
}

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string AppDataDirectory { get; internal set; }
    }

    // Kept in a file in the device's storage folder, so that the values outlive the app.
    public static class Preferences
    {
        static string Path => System.IO.Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static Dictionary<string, string> Load() =>
            File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path)) : [];

        public static string Get(string key, string defaultValue) => Load().GetValueOrDefault(key, defaultValue);

        public static void Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllText(Path, JsonSerializer.Serialize(values));
        }
    }
}
