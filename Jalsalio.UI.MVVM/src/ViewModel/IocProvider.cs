using GalaSoft.MvvmLight.Ioc;

namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// Class <c>IocProvider</c> represents an Inversion of Control container class, meant to be used as singleton instance in application.
    /// </summary>
    public class IocProvider
    {
        #region Public Properties

        /// <summary>
        /// Lazy creation without locking, so two threads calling Instance first at the same time
        /// can each build an instance.
        /// </summary>
        private static IocProvider _default;
        public static IocProvider Instance
        {
            get
            {
                if (_default == null)
                {
                    _default = new IocProvider();
                }

                return _default;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Registers nothing here; services must already be in SimpleIoc.Default before GetService
        /// is called.
        /// </summary>
        public void RegisterServices()
        {
        }

        /// <summary>
        /// Delegates to the shared MVVM Light container, so every caller resolves from the same
        /// global registry.
        /// </summary>
        public TService GetService<TService>() where TService : class
        {
            return SimpleIoc.Default.GetInstance<TService>();
        }


        public bool IsRegistered<TService> () where TService : class
        {
            return SimpleIoc.Default.IsRegistered<TService>();
        }


        #endregion Public Methods
    }
}
