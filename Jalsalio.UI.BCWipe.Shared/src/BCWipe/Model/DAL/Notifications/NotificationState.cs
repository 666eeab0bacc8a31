namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    public enum NotificationState
    {
        Undefined,

        /// <summary>
        /// Notifications are turned ON.
        /// </summary>
        TriggerOn,

        /// <summary>
        /// A task started. Notifications are turned OFF until TASK_FINISHED or WIPE notification
        /// </summary>
        TaskStarted,

        /// <summary>
        /// Notification to wipe the data
        /// </summary>
        Wipe,

        /// <summary>
        /// Metaword for TaskFinished or TaskFinishedCancelled. There are four States(TASK_FINISHED, COMMENT, TRIGGER_ON, WIPE, TASK_FINISHED_CANCELLED) in task status field of notification that can be received in response to the Post command with notificationType parameter set to Finalize
        /// </summary>
        TaskFinished,

        /// <summary>
        /// This means that 'Wipe' was not running and the Notification Watcher component detected some situation when this notification could be raised. This can be shown just the same as TRIGGER_ON. If some previous similar already exist - this one can be safely ignore (don't show anything). Do not change current internal state tracking variable in case if TRIGGER_OFF notification is received - ignore it.
        /// </summary>
        TriggerOff,

        /// <summary>
        /// The combined state of a task finishing while the trigger is on.
        /// </summary>
        TaskFinishedTriggerOn,

        /// <summary>
        /// Not subscribed task called finish within another subscribed task. Such notifications should be ignored silently. But if notification need to be retrieved on the bubble, connector should still be automatically informed via message and notification should not be both shown on the bubble and send via the command. Basically, it should be handled like somehow pick up on bubble, but bubble click does not performs any action but display the notification data.
        /// </summary>
        TaskFinishedCancelled
    }
}
