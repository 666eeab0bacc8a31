namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// <para>
    ///     Class <c>Locator</c> is an Inversion of Control container class, meant to be used as singleton instance in application.
    /// </para>
    /// </summary>
    public abstract class Locator
    {
        #region Public Constructors

        public Locator()
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Order matters: services are registered first, then the main view model's PostIocRegister
        /// hook runs. A null view model skips the hook.
        /// </summary>
        public virtual void RegisterIocServices(MainViewModelBase mainViewModel = null)
        {

            IocProvider.Instance.RegisterServices();

            if (mainViewModel != null)
            {
                mainViewModel.PostIocRegister();
            }
        }

        public static void Cleanup()
        {
        }

        #region For MainViewModel inheriting classes to implement

        /// <summary>
        /// Derived locators add their own registrations through these hooks; the base never calls
        /// them.
        /// </summary>
        public abstract void AddIocServicesViewModels(object data);

        public abstract void AddIocServicesMainViewModel(object data);

        public abstract void AddIocServicesDisplayString();

        #endregion For MainViewModel inheriting classes to implement

        #endregion Public Methods
    }
}
