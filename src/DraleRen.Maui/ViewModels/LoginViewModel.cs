/*
 * Backs the login page by holding the server URL and user name, and enables the login button only
 * when both are non-blank. Each edit to either field goes through its setter and reruns the enable
 * check, so the button state follows the text. The login command posts the name to the server's
 * login endpoint with IsBusy set during the request. On success it saves the URL and name to
 * settings, clears both fields and navigates to the home page; otherwise it shows the error
 * message.
 */
namespace DraleRen.Maui.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public LoginViewModel() { 
            // Url starts from the saved base URL in settings, so a returning user only has to type
            // a name.
            Url = Classes.Settings.BaseUrl;
            CheckLoginButtonEnable();
        }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                OnPropertyChanged(nameof(Url));
                CheckLoginButtonEnable();
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
                CheckLoginButtonEnable();
            }
        }

        public bool LoginButtonEnable
        {
            get { return _loginButtonEnable; }
            set
            {
                _loginButtonEnable = value;
                OnPropertyChanged(nameof(LoginButtonEnable));
            }
        }

        #region Private --------------------
        bool _loginButtonEnable;
        string? _url, _name;

        private void CheckLoginButtonEnable()
        {
            // Values are trimmed first, so whitespace-only input counts as empty; for example,
            // Name = "   " disables the button.
            if (string.IsNullOrEmpty(Url?.Trim()) || string.IsNullOrEmpty(Name?.Trim()))
            {
                LoginButtonEnable = false;
                return;
            }
            LoginButtonEnable = true;
        }
        #endregion

        #region Command --------------------
        public Microsoft.Maui.Controls.Command LoginCommand
        { 
            get 
            { 
                // Each read of this property builds a new Command; errors inside its async body
                // are reported by the try/catch rather than thrown to the caller.
                return new Microsoft.Maui.Controls.Command(async () => {
                    try
                    {
                        // The enable rule is checked again here, so a blank URL or name ends the
                        // command before IsBusy is set or any request is sent.
                        if (string.IsNullOrEmpty(Url?.Trim()) || string.IsNullOrEmpty(Name?.Trim()))
                        {
                            return;
                        }

                        if (Url.Substring(Url.Length - 1, 1) == "/")
                        {
                            Url = Url.Remove(Url.Length - 1, 1);
                        }

                        IsBusy = true;

                        var response = await Classes.HttpHelper.PostAsync<object, Classes.MainObjects.LoginObj>(
                            $"{Url}/login/", 
                            new Classes.BaseRequest<Classes.MainObjects.LoginObj>
                            {
                                Value = new Classes.MainObjects.LoginObj
                                {
                                    Name = Name
                                }
                            });
                        if (response != null && response.success)
                        {
                            // Settings are written only after the server reports success, so a
                            // failed attempt leaves the stored URL and name unchanged.
                            Classes.Settings.BaseUrl = Url;
                            Classes.Settings.Name = Name;
                            // Going through the setters means clearing the fields also disables
                            // the login button.
                            this.Url = "";
                            this.Name = "";
                            Classes.SystemResources.GoToPage("HomePage", null);
                        }
                        else
                        {
                            // A null response also lands here, in which case a null message is
                            // passed.
                            await Classes.SystemResources.ShowErrorMessage(response?.errorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        await Classes.SystemResources.ShowErrorMessage(ex.Message);
                    }
                    // IsBusy is reset after both success and handled errors; the early return
                    // above happens before IsBusy was set.
                    IsBusy = false;
                });
            }
        }
        #endregion
    }
}
