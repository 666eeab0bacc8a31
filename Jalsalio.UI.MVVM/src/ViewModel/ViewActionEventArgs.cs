/*
 * Carries one request from a view model to its views: a behavior, an optional ViewMessage, and an
 * optional function with its argument. MainViewModelBase's RaiseView methods build these and hand
 * them to ViewActionNeeded handlers.
 */
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.MVVM.ViewModel
{
    public class ViewActionEventArgs
    {
        #region Public Properties

        public ViewBehavior Behavior { get; set; }
        public Func<object, object> Function { get; set; }
        public ViewMessage Message { get; set; }
        public object Argument { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Every parameter is optional; the defaults give a ShowMessage request with no message,
        /// function or argument.
        /// </summary>
        public ViewActionEventArgs(
            ViewMessage messageProperties = null, 
            ViewBehavior behavior = ViewBehavior.ShowMessage, 
            Func<object, object> function = null, 
            object argument = null)
        {
            Behavior = behavior;
            Message = messageProperties;
            Function = function;
            Argument = argument;
        }

        #endregion Public Constructors
    }
}
