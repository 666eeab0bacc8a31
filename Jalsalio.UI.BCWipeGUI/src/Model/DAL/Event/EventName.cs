// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Event
{
    /// <summary>
    /// Only Undefined has an explicit value; each later member takes the next number in declaration
    /// order, so StatusLogOn is 1 and ElementEstimatedTime is 19.
    /// </summary>
    public enum EventName
    {
        /// <summary>
        /// Zero is the default of an unset enum field, so such a field reads as Undefined.
        /// </summary>
        Undefined = 0,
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
        /// <summary>
        /// Adding members here keeps the earlier numbers, while inserting one higher up renumbers
        /// every member after it.
        /// </summary>
        ElementEstimatedTime
    }
}
