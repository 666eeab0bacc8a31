using System;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;

namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// Class <c>MainViewModel</c> is the base view/viewModel class of the view/viewModel pair that represents the main
    /// window of an application. It is must be a singleton instance in application.
    /// This class defines the general architecture/interaction of views (gui) and view models (underlying data & logic).
    /// </summary>

    public abstract class MainViewModelBase : ViewModelBase
    {
        #region Public Fields

        /// <summary>
        /// <para>
        ///     Used for atomic actions on collection text lines, GUI text sync on one window and to identify ownership of collection texts among windows.
        /// </para>
        /// <para>
        ///     In other words, ensures atomic UI action and GUI updates and identifies the unique owner  for each UI collection text.
        /// </para>
        /// </summary>
        public object UILock = new object();

        #endregion Public Fields

        #region Public Properties

        protected abstract ModelBase BaseModel { get; set; }

        #endregion Public Properties

        #region Public Events / Delegates

        public delegate void ViewActionNeededDelegate(ViewActionEventArgs args);

        public delegate void ViewChangingDelegate(ViewChangeEventArgs args);

        public event ViewActionNeededDelegate ViewActionNeeded;

        public event ViewChangingDelegate ViewChanging;

        #endregion Public Events / Delegates

        #region Public Constructors

        /// <summary>
        /// The empty handler keeps ViewActionNeeded non-null, so the raise methods can invoke it
        /// without a null check even when no view has subscribed.
        /// </summary>
        public MainViewModelBase()
        {
            ViewActionNeeded += delegate { };
            ViewChanging += delegate { };
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Implementations decide how the action is serialized, for example by taking UILock.
        /// </summary>
        public abstract void Lock(Action action);

        /// <summary>
        /// Called by Locator.RegisterIocServices after services are registered, so overrides may
        /// resolve services here.
        /// </summary>
        public virtual void PostIocRegister()
        {

        }

        public virtual void ProcessDalObject(DalObject obj)
        {

        }

        /// <summary>
        /// ViewChanging gets an empty handler in the constructor, so this is safe
        /// when no view has subscribed.
        /// </summary>
        public void RaiseViewChanging(ViewChangeEventArgs args)
        {
            ViewChanging(args);
        }

        public void RaiseViewActionNeeded(ViewActionEventArgs args)
        {
            ViewActionNeeded(args);
        }

        public void RaiseViewMessageNeeded(ViewMessage message)
        {
            ViewActionEventArgs args = new ViewActionEventArgs(message, ViewBehavior.ShowMessage);
            ViewActionNeeded(args);
        }

        /// <summary>
        /// The message shows as Info; a delay of 0 is still stored, while copiable false leaves
        /// Copiable null so it is left out of JSON.
        /// </summary>
        public void RaiseViewMessageNeeded(string text, int delayMs = 0, bool copiable = false)
        {
            ViewMessage message = new ViewMessage(text, ViewMessage.MessageKind.Info, null, delayMs, copiable);
            RaiseViewMessageNeeded(message);
        }

        public void RaiseViewMessageNeededWarning(string text, int delayMs = 0, bool copiable = false)
        {
            ViewMessage message = new ViewMessage(text, ViewMessage.MessageKind.Warning, null, delayMs, copiable);
            RaiseViewMessageNeeded(message);
        }

        public void RaiseViewMessageNeededError(string text, int delayMs = 0, bool copiable = false)
        {
            ViewMessage message = new ViewMessage(text, ViewMessage.MessageKind.Error, null, delayMs, copiable);
            RaiseViewMessageNeeded(message);
        }

        /// <summary>
        /// The message kind is always Error; functionAfterShow and argument travel in the event
        /// args for the view to call after showing the warning.
        /// </summary>
        public void RaiseViewEssentialWarningNeeded(
                string message,
                string caption = null,
                object argument = null,
                Func<object, object> functionAfterShow = null
            )
        {
            ViewActionEventArgs args = new ViewActionEventArgs(new ViewMessage(message, ViewMessage.MessageKind.Error, caption), ViewBehavior.ShowEssentialWarning, functionAfterShow, argument);
            ViewActionNeeded(args);
        }

        #endregion Public Methods
    }
}
