/*
 * Base class for view models that adds a PropertyChanged event on top of Rhino.UI's ViewModel.
 */
using Rhino.UI;
using System.ComponentModel;

namespace QuaveNex.UI
{
    public class ViewModelBase : ViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
