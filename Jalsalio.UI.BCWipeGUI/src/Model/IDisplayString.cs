/*
 * Read-only string contract made of one IEntityNames member, a block of action texts and a block
 * of Error-prefixed texts. Every member is a getter with no setter, so implementers supply the
 * wording and callers cannot change it through this interface.
 */
namespace Jalsalio.UI.BCWipeGUI.Model
{
    public interface IDisplayString
    {
        IEntityNames EntityNames { get; }

        string NotLocalize_BCWipe { get; }
        string SavingTransparentWiping { get; }
        string SavingSwapFileEncryption { get; }
        string SavingVolumesReservedSpace { get; }
        string SavingApplicationSettings { get; }
        string SearchingRegistryForHistory { get; }
        string CalculatingTaskNextExecutionTime { get; }
        string RetrievingApplicationSettings { get; }
        string CalculatingEstimatedTime { get; }
        string AdditionalRegistryKeys { get; }
        string Requesting { get; }
        string SavingEntity { get; }
        string DeletingEntity { get; }
        string StartingEntity { get; }
        string StoppingEntity { get; }

        string ErrorNoTaskOfUser { get; }
        string ErrorTaskManager { get; }
        string ErrorActionCouldNotBeProcessed { get; }
        string ErrorBCWipeAlreadyRunningTW { get; }
    }
}
