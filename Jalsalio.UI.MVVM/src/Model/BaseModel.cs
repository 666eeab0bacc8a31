using Jalsalio.UI.MVVM.Model.DAL;
using System;

namespace Jalsalio.UI.MVVM.Model
{
    /// <summary>
    /// Zakladni trida Modelu
    /// </summary>
    public abstract class BaseModel
    {
        /// <summary>
        /// Sem instance Modelu priradi pro modely strukturu objektu k webovske sluzbe.
        /// </summary>
        protected abstract void InitializeDalStructure();

        /// <summary>
        /// Vseobecne uzamknuti celeho UI
        /// </summary>
        public abstract void Lock(Action action);

        /// <summary>
        /// Protected so only derived models are created.
        /// </summary>
        protected BaseModel()
        {
        }
    }
}
