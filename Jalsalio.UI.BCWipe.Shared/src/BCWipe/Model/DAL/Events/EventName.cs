/*
 * Names event kinds, with Undefined as the default 0. Several come in On/Off pairs for a mode or
 * log. Values are implicit and follow declaration order, so inserting a member shifts every later
 * number.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events
{
    public enum EventName
    {
        Undefined,

        StatusLogOn,

        StatusLogOff,

        DetailedLogOn,

        DetailedLogOff,

        LogoffModeOn,

        LogoffModeOff,

        EditModeOn,

        EditModeOff,

        DeleteTaskSet,

        SearchRegistryHistory,

        NextExecutionTime,

        StartTaskSet,

        StopTaskSet,

        PauseTaskSet,

        ReservedSpace,

        AppSettingsGet,

        AppSettingsSave,

        AppSettingsValues,

        ElementEstimatedTime,

        PrivacyGuardModeOn,

        PrivacyGuardModeOff,

        CheckSystemRestore,

        SetNotificationTriggerState,

        NotificationModeOn,

        NotificationModeOff
    }
}
