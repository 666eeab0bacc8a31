using System.ComponentModel;

namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// Class <c>ObservableObjectBase</c> is the base class for models and view/models that control which events will be raised.
    /// </summary>
    public class ObservableObjectBase : INotifyPropertyChanged
    {
        #region Public Events

        /// <summary>
        /// Exposes the event delegate so subclasses can read or invoke it directly.
        /// </summary>
        protected PropertyChangedEventHandler PropertyChangedHandler
        {
            get { return PropertyChanged; }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// A null name reports, per INotifyPropertyChanged convention, that all properties changed.
        /// Nothing happens when there are no subscribers.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Public Methods
    }
}
