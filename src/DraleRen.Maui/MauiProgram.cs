/*
 * Builds the MAUI app with App as its application, registering Mopups popups and the ZXing barcode
 * reader.
 */
using Mopups.Hosting;
using ZXing.Net.Maui.Controls;

namespace DraleRen.Maui;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureMopups()
            .UseBarcodeReader();

        return builder.Build();
    }
}
