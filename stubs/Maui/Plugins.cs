// Stand-in for the Mopups and ZXing.Net.Maui packages: the popup stack, and the camera view that
// raises BarcodesDetected with what the phone's camera sees.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Mopups.Pages;
using ZXing.Net.Maui;

namespace Mopups.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Mopups.Animations
{
    public class ScaleAnimation { }
}

namespace Mopups.Services
{
    public static class MopupService
    {
        public static PopupNavigation Instance { get; internal set; }
    }

    public class PopupNavigation
    {
        readonly List<PopupPage> stack = [];

        public IReadOnlyList<PopupPage> PopupStack => stack;

        /// <summary>
        /// Only records the page and ignores animate, unlike Mopups, which shows the popup on
        /// screen.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            stack.RemoveAt(stack.Count - 1);
            return Task.CompletedTask;
        }
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
        {
            Services.MopupService.Instance = new();
            return builder;
        }
    }
}

namespace ZXing.Net.Maui
{
    public class BarcodeResult
    {
        public string Value { get; internal init; }
    }

    public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
    {
        public BarcodeResult[] Results { get; } = results;
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public bool IsDetecting { get => (bool)(Get() ?? false); set => Set(value); }
        public bool IsTorchOn { get => (bool)(Get() ?? false); set => Set(value); }

        internal void Detect(string value)
        {
            if (IsDetecting)
                BarcodesDetected?.Invoke(this, new([new BarcodeResult { Value = value }]));
        }
    }

    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged, unlike ZXing.Net.Maui, which registers the camera view's
        /// handlers here.
        /// </summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
