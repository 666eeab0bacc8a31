/*
 * Abstract root for models: subclasses define how their data-access structure is built and how an
 * action runs under their lock.
 */
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.MVVM.Model
{
    public abstract class ModelBase
    {
        #region Public Methods
        protected abstract void BuildDalStructure();

        public abstract void Lock(Action action);

        #endregion Public Methods
        #region protected

        protected ModelBase() { }

        #endregion protected
    }
}
