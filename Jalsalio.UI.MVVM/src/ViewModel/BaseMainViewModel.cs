/*
 * Base for main view models that reach the view only through events: ViewActionNeeded carries
 * actions and messages, ViewChanging carries view switches. The message helpers wrap text in a
 * ViewMessage of Info, Warning or Error kind and send it through ViewActionNeeded with ShowMessage
 * behavior. The essential-warning helper uses ShowEssentialWarning and can pass a callback and an
 * argument along. Subclasses supply the model and the lock behavior.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.MVVM.Model;
using System;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM;

namespace Jalsalio.UI.MVVM.ViewModel
{
    public abstract class BaseMainViewModel: ViewModelBase
    {   
        protected abstract BaseModel BaseModel { get; set; }

        public delegate void ViewActionNeededDelegate(ViewActionEventArgs args);
        public event ViewActionNeededDelegate ViewActionNeeded;

        public delegate void ViewChangingDelegate(ViewChangeEventArgs args);
        public event ViewChangingDelegate ViewChanging;

        public Object UILock = new Object();

        public BaseMainViewModel()
        {
            // Subscribing an empty handler keeps ViewActionNeeded non-null, so the raise methods
            // below invoke it without a null check, unlike ViewChanging.
            ViewActionNeeded = delegate (ViewActionEventArgs argument) { };

        }

        /// <summary>
        /// Slouzi pro ukonceni vlaken, dispose a dalsi cinnosti, ktere se tyka kazdeho View dane aplikace. Aplikace si tuto funkci spousti pro vsechny 
        /// View a hleda zda musi neco ukoncit.
        /// </summary>
        public virtual void PostRegister()
        {

        }

        /// <summary>
        /// Vstup webservice dat z DAL modelu
        /// </summary>
        public virtual void ProcessDalObject(DalObject obj)
        {

        }

        /// <summary>
        /// Vseobecne uzamknuti UI
        /// </summary>
        public abstract void Lock(Action action);
       

        public void RaiseViewChanging(ViewChangeEventArgs args)
        {
            // Nothing happens when no one has subscribed.
            ViewChanging?.Invoke(args);
        }

        public void RaiseViewActionNeeded(ViewActionEventArgs args)
        {
            ViewActionNeeded.Invoke(args);
        }

        public void RaiseViewMessageNeeded(ViewMessage message)
        {
            // No callback and no argument are attached to a plain message.
            ViewActionEventArgs args = new ViewActionEventArgs(message, ViewBehavior.ShowMessage, null, null);
            ViewActionNeeded.Invoke(args);
        }

        public void RaiseViewMessageNeeded(string text, int delayMs = 0, bool copiable = false)
        {
            // The caption is null; by default the message has zero delay and is not copiable.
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

        public void RaiseViewEssentialWarningNeeded(string message, string caption = null, object argument = null, Func<object, object> functionAfterShow = null)
        {
            // The message is always of Error kind with zero delay and not copiable; the callback
            // and argument are passed through unchanged for the view's handler.
            ViewActionEventArgs args = new ViewActionEventArgs(new ViewMessage(message, ViewMessage.MessageKind.Error, caption, 0, false), ViewBehavior.ShowEssentialWarning, functionAfterShow, argument);
            ViewActionNeeded.Invoke(args);
        }

    }

}
