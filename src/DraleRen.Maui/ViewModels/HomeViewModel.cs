/*
 * Backs the home screen: three search fields, the search button's enabled state, and commands for
 * search, logout and QR check-in. Each field setter raises its change and rechecks whether any
 * field holds non-blank text. Search posts the fields to the search endpoint under
 * Settings.BaseUrl and opens UsersPage with the returned list. Scanning opens ScannerPage with
 * OnScanFinished installed as the only OnScanResult handler. A result then reaches ScannerResult
 * after a short delay, which posts it to the check-in endpoint, opens CheckinsPage for the
 * returned user and shows the outcome in a popup.
 */
using System.Runtime.CompilerServices;

namespace DraleRen.Maui.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// The field initializers have already set all three fields to empty, so this starts the
        /// button disabled.
        /// </summary>
        public HomeViewModel() { 
            CheckSearchButtonEnable();
        }

        /// <summary>
        /// Each setter raises its change even when the value is the same, then recomputes
        /// SearchButtonEnable.
        /// </summary>
        public string Name { 
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
                CheckSearchButtonEnable();
            }
        }
        public string PersonalId { 
            get { return _personalId; }
            set
            {
                _personalId = value;
                OnPropertyChanged(nameof(PersonalId));
                CheckSearchButtonEnable();
            }
        }
        public string Email { 
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
                CheckSearchButtonEnable();
            }
        }

        public bool SearchButtonEnable 
        {
            get { return _searchButtonEnable; }
            set
            {
                _searchButtonEnable = value;
                OnPropertyChanged(nameof(SearchButtonEnable));
            }
        }

        private void CheckSearchButtonEnable()
        {
            // Whitespace-only input counts as empty. Name "  " with the other two fields empty
            // gives false, while Email " a@b " alone gives true.
            SearchButtonEnable = 
                (!string.IsNullOrEmpty(PersonalId?.Trim()) || 
                !string.IsNullOrEmpty(Email?.Trim()) ||
                !string.IsNullOrEmpty(Name?.Trim()));
        }

        /// <summary>
        /// Set while the scanner command pushes its page, so a second run of the command during
        /// that time returns at once.
        /// </summary>
        bool _scannerIsOpening;
        bool _searchButtonEnable;
        string _name = string.Empty, _personalId = string.Empty, _email = string.Empty;
        /// <summary>
        /// This is async void, so callers cannot await it. Any exception, such as a network or JSON
        /// failure, ends in the catch as an error popup, and finally clears IsBusy on every path.
        /// </summary>
        private async void ScannerResult(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                IsBusy = true;

                // One ASCII letter or digit anywhere is enough to match: "--A1--" passes and "???"
                // fails. The whole text, not the matched part, is sent as UniqueId.
                var regex = new System.Text.RegularExpressions.Regex("[a-zA-Z0-9]+");
                var match = regex.Match(text);
                if (!match.Success)
                {
                    await Classes.SystemResources.ShowErrorMessage("QR code not valid");
                    IsBusy = false;
                    return;
                }

                var response = await Classes.HttpHelper.PostAsync<Classes.MainObjects.CheckinResponse, Classes.MainObjects.CheckinObj>(
                    $"{Classes.Settings.BaseUrl}/checkin/",
                    new Classes.BaseRequest<Classes.MainObjects.CheckinObj>
                    {
                        Value = new Classes.MainObjects.CheckinObj
                        {
                            UniqueId = text
                        }
                    });
                // A null response, such as a JSON body of null, or success false shows
                // errorMessage. When errorMessage is null, ShowMessage turns it into empty text.
                if (response == null || !response.success)
                {
                    await Classes.SystemResources.ShowErrorMessage(response?.errorMessage);
                    IsBusy = false;
                    return;
                }

                if (response.data == null)
                {
                    await Classes.SystemResources.ShowMessage("Error", "Response data is empty", false);
                    IsBusy = false;
                    return;
                }

                var user = response.data.user;
                if (user != null)
                {
                    var viewModel = new UsersViewModel();
                    // The ticket is the first whose uniqueId equals the scanned text after both
                    // are lowercased, or null when none does. The page is pushed before the popup
                    // is awaited, so the popup opens over CheckinsPage.
                    viewModel.ScanQr(user, user.tickets.FirstOrDefault(s => s.uniqueId.ToLower() == text.ToLower()));
                    Classes.SystemResources.GoToPage("CheckinsPage", viewModel);
                }

                // A missing lastCheckin counts as a failure and reaches the message below as null,
                // which is shown as empty text.
                if (response.data.lastCheckin?.success ?? false)
                {
                    await Classes.SystemResources.ShowMessage("Checkin Successful", "", true);
                    IsBusy = false;
                    return;
                }

                await Classes.SystemResources.ShowMessage("Checkin Failed", response.data.lastCheckin?.message, false);

            }
            catch (Exception ex)
            {
                await Classes.SystemResources.ShowErrorMessage(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Command ------------------------------------
        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public Microsoft.Maui.Controls.Command SearchCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        // Repeats the test in CheckSearchButtonEnable, so running the command with
                        // all fields blank does nothing.
                        if (string.IsNullOrEmpty(Name?.Trim()) &&
                            string.IsNullOrEmpty(PersonalId?.Trim()) &&
                            string.IsNullOrEmpty(Email?.Trim()))
                        {
                            return;
                        }
                        IsBusy = true;

                        // Name is sent untrimmed, while PersonalId and Email are trimmed.
                        var response = await Classes.HttpHelper.PostAsync<List<Classes.MainObjects.SearchResponce>, Classes.MainObjects.SearchObj>(
                            $"{Classes.Settings.BaseUrl}/search/",
                            new Classes.BaseRequest<Classes.MainObjects.SearchObj>
                            {
                                Value = new Classes.MainObjects.SearchObj
                                {
                                    Name = Name,
                                    PersonalId = PersonalId?.Trim(),
                                    Email = Email?.Trim()
                                }
                            });
                        if (response != null && response.success)
                        {
                            // GoToPage wraps a List of SearchResponce in a UsersViewModel. A null
                            // data list leaves the page without a BindingContext.
                            Classes.SystemResources.GoToPage("UsersPage", response.data);
                            return;
                        }

                        await Classes.SystemResources.ShowErrorMessage(response?.errorMessage);
                    }
                    catch (Exception ex)
                    {
                        await Classes.SystemResources.ShowErrorMessage(ex.Message);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }
        public Microsoft.Maui.Controls.Command LogoutCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        // The answer is true for Yes. In that case the stored BaseUrl and Name are
                        // emptied and one page is popped from the navigation stack.
                        var answer = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("", "Do you want to log out?", "Yes", "No");
                        if (answer)
                        {
                            Classes.Settings.BaseUrl = "";
                            Classes.Settings.Name = "";
                            Classes.SystemResources.NavigateBack(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        await Classes.SystemResources.ShowErrorMessage(ex.Message);
                    }
                });
            }
        }
        public Microsoft.Maui.Controls.Command QrScannerCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    if (_scannerIsOpening)
                    {
                        return;
                    }
                    _scannerIsOpening = true;

                    try
                    {
                        Classes.SystemResources.OnScanResult -= OnScanFinished;
                        // Assigning rather than adding makes OnScanFinished the only handler and
                        // drops any earlier one.
                        Classes.SystemResources.OnScanResult = OnScanFinished;

                        Classes.SystemResources.GoToPage("ScannerPage", null);
                    }
                    catch (Exception ex)
                    {
                        await Classes.SystemResources.ShowErrorMessage(ex.Message);
                    }

                    // Also reached after a failure, since the catch does not rethrow.
                    _scannerIsOpening = false;
                });
            }
        }

        /// <summary>
        /// Runs when OnScanResult is invoked while this handler is installed. It waits 500 ms, then
        /// starts ScannerResult without awaiting it, so this method ends while the check-in is
        /// still running.
        /// </summary>
        private async void OnScanFinished(string result)
        {
            await Task.Delay(500);
            ScannerResult(result);
        }
        #endregion
    }
}
