/*
 * Wraps an existing task element as a drive entry by copying each of its members across, so
 * reference-typed members such as SubElements stay shared with the source, and exposes the Id as a
 * drive letter.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public class DriveTaskElement : TaskElement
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

        public string DriveLetter
        {
            // TrimEnd removes every trailing backslash, so an Id of "C:\" gives "C:".
            get => Id.TrimEnd('\\');
        }
    }
}
