namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// Class <see cref="IViewModel"/> represents the view model for a certain (but abstract) class.
    /// </summary>
    public interface IViewModel
    {
        #region Public Properties

        /// <summary>
        /// Property <see cref="ViewModelId"/> represents its unique view model sequence (id) number.
        /// </summary>
        long ViewModelId { get; set; }

        ViewBindables ViewBindables { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// preserveOriginalInfo asks the implementation to keep its own original state while taking
        /// new values.
        /// </summary>
        void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false);

        void ProcessDalObject(Model.DAL.DalObject dalObject);

        /// <summary>
        /// Use with caution: multiple PropertyChanged event raising in a row may cause UI drawback
        /// Raise PropertyChanged on any public property in the ViewModel (and any subclass)
        /// 
        /// Experimental
        /// </summary>
        [System.Obsolete("Use with caution: multiple PropertyChanged event raising in a row may cause UI performance drawback")]
        void RaisePropertiesChanged();

        /// <summary>
        /// Clones used with ViewModelsEqualityComparer compare equal to the source only if
        /// ViewModelId is copied.
        /// </summary>
        IViewModel Clone();

        void ApplyRecentValues();

        #endregion Public Methods
    }
}
