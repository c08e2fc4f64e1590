/*
 * Camera scanning page: it requests camera permission when built, lets the user toggle the torch
 * or cancel, and on the first barcode event stops detection, closes itself and hands the first
 * result's value to SystemResources.OnScanResult.
 */
using DraleRen.Maui.Classes;
using ZXing.Net.Maui;

namespace DraleRen.Maui.Pages;

public partial class ScannerPage : ContentPage
{
    bool _qrdetected = default;

    public Action<string> OnScanResult;

    public ScannerPage()
    {
        InitializeComponent();
        Init();
    }

    void Init()
    {
        this.RequestPermissionAsync();
        Scanner.BarcodesDetected += OnBarcodesDetected;
    }

    async void RequestPermissionAsync()
    {
        await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
    }

    async void OnCancelClicked(object sender, EventArgs e)
    {
        ClosePage();
    }


    void OnFlashClicked(object sender, EventArgs e)
    {
        try
        {
            Scanner.IsTorchOn = !Scanner.IsTorchOn;
        }
        catch
        {

        }
    }

    void ClosePage()
    {
        Scanner.IsTorchOn = false;
        SystemResources.GoToBack();
    }

    private void OnBarcodesDetected(object sender, BarcodeDetectionEventArgs result)
    {
        // The flag lets only the first detection event act, even if more events arrive after
        // detection is switched off.
        if (_qrdetected)
            return;

        _qrdetected = true;
        Scanner.IsDetecting = false;

        // With no result, the value becomes an empty string, so the callback still runs.
        string data = result?.Results.FirstOrDefault()?.Value ?? string.Empty;
        ClosePage();
        SystemResources.OnScanResult?.Invoke(data);
    }

}
