/*
 * Base class for the view models that raises property-change notifications, and also holds an
 * IsBusy flag that pages can bind to.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DraleRen.Maui.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // The event is raised on every assignment, even when the value has not changed.
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        bool _isBusy;

        /// <summary>
        /// When the argument is omitted, CallerMemberName supplies the calling member's name; the
        /// event fires only if a handler is attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
