using Jalsalio.UI.UserControls.ViewModel.ListEntry;

using System;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    /// <summary>
    /// A ListEntry for a wiping scheme type entry
    /// </summary>
    public class WipingSchemeEntry : ListEntry
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="name">The name of the wiping scheme entry</param>
        public WipingSchemeEntry(string name) : base(name)
        {
        }

        /// <summary>
        /// The name of the wiping scheme entry
        /// </summary>
        public string Name
        {
            get
            {
                string name = null;
                // The exact type is compared, so a non-string value throws here. A null Value
                // throws NullReferenceException from GetType.
                if (this.Value.GetType() == typeof(string))
                {
                    name = (string)this.Value;
                } else
                {
                    throw new TypeAccessException("List entry value is not a string");
                }    
                return name;
            }
            set
            {
                // Any value is accepted, including null, and the getter then throws on reading.
                this.Value = value;
            }
        }
        /// <summary>
        /// It's containing scheme's wiping passes.
        /// </summary>
        public IList<string> Passes = new List<string>();
    }
}
