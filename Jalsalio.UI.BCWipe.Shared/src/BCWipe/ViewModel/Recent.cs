/*
 * Holds remembered settings (a log directory path, wiping options and nullable flags for showing
 * warnings), with every flag defaulting to true. UpdateFrom overlays another instance onto this
 * one. It copies only values the source actually holds, so any field the source leaves empty or
 * null keeps its current value.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary>
    /// Contains recently used values, in this case to prepopulate or restore previous/default values.
    /// </summary>
    public class Recent
    {
        public string TaskSetLogDirectoryPath { get; set; }

        public TaskSetOptionsViewModel WipingOptions { get; set; } = new TaskSetOptionsViewModel();

        /// <summary>
        /// Nullable so that null can mean "no stored value" to UpdateFrom. The same applies to the
        /// flags below.
        /// </summary>
        public bool? ShowSsdWarning { get; set; } = true;

        public bool? ShowRestorePointsWarning { get; set; } = true;

        public bool? ShowJalsalioSchemesWarning { get; set; } = true;

        public bool? ShowWhatsNew { get; set; } = true;

        public bool? ShowToastDisabledWarning { get; set; } = true;

        public Recent()
        {
            // New instances start with UseSkippedList enabled in their wiping options.
            WipingOptions.UseSkippedList = true;
        }

        /// <summary>
        /// anotherObj must not be null, because its members are read without a check.
        /// </summary>
        public void UpdateFrom(Recent anotherObj)
        {
            // A null or empty path such as "" leaves the current path unchanged.
            if (!string.IsNullOrEmpty(anotherObj.TaskSetLogDirectoryPath))
            {
                this.TaskSetLogDirectoryPath = anotherObj.TaskSetLogDirectoryPath;
            }

            if (anotherObj.WipingOptions != null)
            {
                // Merges into the existing options object instead of replacing the reference.
                this.WipingOptions.UpdateFrom(anotherObj.WipingOptions, false);
            }

            // Example: source false turns true into false, while source null leaves true
            // unchanged. UpdateFrom therefore never sets a flag back to null.
            if (anotherObj.ShowSsdWarning.HasValue)
            {
                this.ShowSsdWarning = anotherObj.ShowSsdWarning.Value;
            }

            if (anotherObj.ShowRestorePointsWarning.HasValue)
            {
                this.ShowRestorePointsWarning = anotherObj.ShowRestorePointsWarning.Value;
            }

            if (anotherObj.ShowJalsalioSchemesWarning.HasValue)
            {
                this.ShowJalsalioSchemesWarning = anotherObj.ShowJalsalioSchemesWarning.Value;
            }

            if (anotherObj.ShowWhatsNew.HasValue)
            {
                this.ShowWhatsNew = anotherObj.ShowWhatsNew.Value;
            }

            if (anotherObj.ShowToastDisabledWarning.HasValue)
            {
                this.ShowToastDisabledWarning = anotherObj.ShowToastDisabledWarning.Value;
            }
        }
    }
}
