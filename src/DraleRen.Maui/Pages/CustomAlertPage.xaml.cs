/*
 * Shows a Mopups popup with a title and message held in two bindable properties, an optional
 * success or error image, and a close button whose label can be set. Every button handler
 * dismisses the popup through SystemResources.ClosePopup. When the page reports a Height change,
 * the main grid's height is capped at 400.
 */
using Mopups.Pages;
using DraleRen.Maui.Classes;

namespace DraleRen.Maui.Pages;
public partial class CustomAlertPage : PopupPage
{
    public CustomAlertPage()
    {
        InitializeComponent();        
    }
    public enum PopupButtonTypeEnum
    {
        Ok = 0,
        YesNo = 1
    }
    /// <summary>
    /// The success flag has three states. Null leaves both images as the XAML sets them, true shows
    /// SuccessImage and hides ErrorImage, and false does the reverse. InitializeComponent runs
    /// first so the named elements exist before they are set.
    /// </summary>
    public CustomAlertPage(string title, string message, bool? success = null, string closeKey = "Close")
    {
        try
        {                        
            InitializeComponent();
            this.TitleText = title;
            this.MessageText = message;
            CloseButtonText.Text = closeKey;
            if (success != null)
            {
                this.ErrorImage.IsVisible = !(bool)success;
                this.SuccessImage.IsVisible = (bool)success;
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// These are bindable so the page's XAML can bind to TitleText and MessageText. Both default to
    /// null until the constructor sets them.
    /// </summary>
    public static readonly BindableProperty TitleTextProperty =
            BindableProperty.Create(
                propertyName: nameof(TitleText),
                returnType: typeof(string),
                declaringType: typeof(CustomAlertPage),
                defaultValue: null);

    public static readonly BindableProperty MessageTextProperty =
            BindableProperty.Create(
                propertyName: nameof(MessageText),
                returnType: typeof(string),
                declaringType: typeof(CustomAlertPage),
            defaultValue: null);

    public string TitleText
    {
        get { return (string)GetValue(TitleTextProperty); }
        set { SetValue(TitleTextProperty, value); }
    }

    public string MessageText
    {
        get { return (string)GetValue(MessageTextProperty); }
        set { SetValue(MessageTextProperty, value); }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        try
        {            
            // On a Height change the grid's measured height is checked. For example, 520 gets a
            // HeightRequest of 400, while 350 is left unchanged.
            if (propertyName == "Height")
            {
                if (this.MainGrid.Height > 400)
                {
                    this.MainGrid.HeightRequest = 400;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    async void OnCloseClick(object sender, EventArgs e)
    {
        SystemResources.ClosePopup();

    }

    void OnNoClick(object sender, EventArgs e)
    {        
        // The No button reuses the close path, so it dismisses the popup the same way Close does.
        OnCloseClick(null, null);
    }

    async void OnYesClick(object sender, EventArgs e)
    {
        SystemResources.ClosePopup();
    }
}
