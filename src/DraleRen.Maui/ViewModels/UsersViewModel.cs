/*
 * View model shared by the user list, ticket and check-in pages, because each selection navigates
 * onward and passes this same instance. Selecting a user opens the tickets page, and selecting a
 * ticket opens the check-in page. ScanQr sets both selections together while suppressing that
 * navigation. The check-in command posts the selected ticket's unique id, shows the outcome, and
 * copies the refreshed check-ins from the response back onto the selected ticket object.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace DraleRen.Maui.ViewModels
{
    public class UsersViewModel : BaseViewModel
    {
        public UsersViewModel() { }

        #region Private ---------------------------
        ObservableCollection<Classes.MainObjects.SearchResponce> _itemsSource;
        Classes.MainObjects.SearchResponce _selectedUser;
        Classes.MainObjects.TicketsResponce _selectedTicket;
        /// <summary>
        /// True only while ScanQr is running; both selection setters read it to decide whether to
        /// navigate.
        /// </summary>
        bool _qrScaned;
        #endregion

        #region Public -----------------------------
        public ObservableCollection<Classes.MainObjects.SearchResponce> ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }
        public Classes.MainObjects.SearchResponce SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                // Navigation runs before the change event and only for a non-null value, so
                // clearing the selection keeps the current page.
                if (value != null && !_qrScaned)
                {
                    Classes.SystemResources.GoToPage("TicketsPage", this);
                }

                OnPropertyChanged(nameof(SelectedUser));
            }
        }
        public Classes.MainObjects.TicketsResponce SelectedTicket
        {
            get { return _selectedTicket; }
            set
            {
                _selectedTicket = value;
                // Same rule as SelectedUser: a non-null ticket opens the check-in page unless
                // ScanQr is setting it.
                if (value != null && !_qrScaned)
                {
                    Classes.SystemResources.GoToPage("CheckinsPage", this);
                }

                OnPropertyChanged(nameof(SelectedTicket));
            }
        }

        /// <summary>
        /// The order matters: the flag is raised before both assignments and lowered after them, so
        /// neither setter navigates, while both change events still fire. Without the flag, setting
        /// SelectedUser would open TicketsPage and setting SelectedTicket would then open
        /// CheckinsPage.
        /// </summary>
        public void ScanQr(Classes.MainObjects.SearchResponce user, Classes.MainObjects.TicketsResponce tickets)
        {
            _qrScaned = true;
            SelectedUser = user;
            SelectedTicket = tickets;
            _qrScaned = false;
        }


        #endregion

        #region Command ------------------------------------
        public Microsoft.Maui.Controls.Command UserClickCommand
        {
            get
            {
                // Any argument that is not a SearchResponce, including null, clears the selection
                // and so does not navigate.
                return new Microsoft.Maui.Controls.Command(item => { 
                    if (item is Classes.MainObjects.SearchResponce val)
                    {
                        SelectedUser = val;
                    }
                    else
                    {
                        SelectedUser = null;
                    }
                });
            }
        }
        public Microsoft.Maui.Controls.Command TicketClickCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(item => {
                    // Any argument that is not a TicketsResponce clears the ticket selection
                    // without navigating.
                    if (item is Classes.MainObjects.TicketsResponce val)
                    {
                        SelectedTicket = val;
                    }
                    else
                    {
                        SelectedTicket = null;
                    }
                });
            }
        }

        public Microsoft.Maui.Controls.Command BackCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(() => {
                    Classes.SystemResources.NavigateBack(true);
                });
            }
        }

        public Microsoft.Maui.Controls.Command CheckInCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () => {
                    try
                    {
                        // When no ticket is selected, nothing is posted; IsBusy is still set to
                        // false at the end.
                        if (SelectedTicket != null)
                        {
                            IsBusy = true;
                            var response = await Classes.HttpHelper.PostAsync<Classes.MainObjects.CheckinResponse, Classes.MainObjects.CheckinObj>(
                                $"{Classes.Settings.BaseUrl}/checkin/",
                                new Classes.BaseRequest<Classes.MainObjects.CheckinObj>
                                {
                                    Value = new Classes.MainObjects.CheckinObj
                                    {
                                        UniqueId = SelectedTicket.uniqueId
                                    }
                                });
                            // There are two levels of success here: response.success means the
                            // request succeeded, while data.lastCheckin.success says whether this
                            // check-in was accepted. A missing data or lastCheckin counts as a
                            // failed check-in.
                            if (response != null && response.success)
                            {
                                if (response.data?.lastCheckin?.success ?? false)
                                {
                                    await Classes.SystemResources.ShowMessage("Checkin Successful", "", true);
                                }
                                else
                                {
                                    await Classes.SystemResources.ShowMessage("Checkin Failed", response.errorMessage, false);
                                }

                                // Finds the ticket with the same uniqueId among the returned
                                // user's tickets and copies its checkins; if no ticket matches or
                                // data is null, checkins becomes null. The reference in
                                // SelectedTicket does not change, so the change event is raised by
                                // hand to refresh the bindings.
                                SelectedTicket.checkins = response.data?.user.tickets.FirstOrDefault(s => s.uniqueId == SelectedTicket.uniqueId)?.checkins;
                                OnPropertyChanged(nameof(SelectedTicket));
                            }
                            else
                            {
                                await Classes.SystemResources.ShowErrorMessage(response?.errorMessage);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await Classes.SystemResources.ShowErrorMessage(ex.Message);
                    }
                    // Resets the busy flag after success, a server error or a caught exception.
                    IsBusy = false;
                });
            }
        }

        #endregion
    }
}
