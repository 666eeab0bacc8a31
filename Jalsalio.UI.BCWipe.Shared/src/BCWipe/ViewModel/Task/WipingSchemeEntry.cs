/*
 * A list entry for a wiping scheme whose Value holds the scheme name, alongside a list of pass
 * strings.
 */
using System;
using System.Collections.Generic;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    public class WipingSchemeEntry : ListEntry
    {
        public string Name
        {
            get
            {
                string name = null;
                // Value must be exactly a string, or the getter throws TypeAccessException; a null
                // Value makes GetType throw NullReferenceException.
                if (Value.GetType() == typeof(string))
                {
                    name = (string)Value;
                }
                else
                {
                    throw new TypeAccessException("List entry value is not a string");
                }
                return name;
            }
            set => Value = value;
        }
        public IList<string> Passes = new List<string>();

        public WipingSchemeEntry(string name) : base(name) { }
    }
}
