/*
 * Defines the request type used for BCWipe, which only adds two nested enums naming actions and
 * entity kinds. Construction is passed unchanged to the base Request constructor, with the
 * critical flag defaulting to false and the assigned time to -1.
 */
using System;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Utils
{
    /// <summary>
    /// Specialized request for BCWipe.
    /// </summary>
    public class BCWipeRequest : Request
    {
        /// <summary>
        /// Enum for actions.
        /// </summary>
        public enum Action
        {
            Undefined,
            Deleting,
            Starting,
            Stopping,
            Requesting,
            Saving,
            Searching,
            Retrieving,
            Calculating
        }

        /// <summary>
        /// Enum for entity types.
        /// </summary>
        public enum EntityType
        {
            /// <summary>
            /// Numbering starts at 1, so the later members take 2, 3 and so on, and the default
            /// value 0 of this enum matches no member.
            /// </summary>
            ComputerState = 1,
            TaskSet,
            WipingSchemes,
            TransparentWiping,
            SwapFileEncryption,
            ApplicationSettings,
            RegistryForHistory,
            TaskNextExecutionTime,
            ReservedSpace,
            EstimatedTime,
            Notification,
        }

        public BCWipeRequest(string id, Information info, bool isCritical = false, long assignedTime = -1) : base(id, info, isCritical, assignedTime)
        {
        }
    }
}
