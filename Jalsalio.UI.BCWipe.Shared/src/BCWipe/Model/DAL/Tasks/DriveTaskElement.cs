/*
 * Turns a general task element into a drive entry by copying its fields one by one in the
 * constructor. Nothing is cloned, so collections such as SubElements are shared by the source
 * element and the new one.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class DriveTaskElement : Tasks.TaskElement
    {
        public DriveTaskElement(TaskElement element)
        {
            Checked = element.Checked;
            DisplayName = element.DisplayName;
            EstimatedTime = element.EstimatedTime;
            Files = element.Files;
            FilesCount = element.FilesCount;
            Id = element.Id;
            Known = element.Known;
            Parent = element.Parent;
            Percent = element.Percent;
            RegKeys = element.RegKeys;
            Size = element.Size;
            Status = element.Status;
            SubElements = element.SubElements;
            Volumes = element.Volumes;

        }

        /// <summary>
        /// Strips every trailing backslash from Id, so an Id of "C:\" yields "C:".
        /// </summary>
        public string DriveLetter { get => Id.TrimEnd('\\'); }
    }
}
