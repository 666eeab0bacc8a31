
using Jalsalio.UI.Shared.BCWipe.Model;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;

using System;
using System.Timers;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Jalsalio.UI.BCWipeGUI.Model
{
    /// <summary>
    /// Event arguments for PacketReceived event
    /// </summary>
    public class PacketReceivedEventArgs
    {
        /// <summary>
        /// Empty value of PacketReceivedEventArgs (null)
        /// </summary>
        public const PacketReceivedEventArgs Empty = null;

        /// <summary>
        /// Contains the received IPC packet object
        /// </summary>
        public BCWipeJsonDalObject Object { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="obj"></param>
        public PacketReceivedEventArgs(BCWipeJsonDalObject obj)
        {
            // The packet is stored as given, and a null one is not rejected.
            Object = obj;
        }
    }
    /// <summary>
    /// Event arguments for PipeErrorEvent
    /// </summary>
    public class PipeWorkerErrorEventArgs
    {
        /// <summary>
        /// The thrown exception object
        /// </summary>
        public object Object { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="obj">The thrown object</param>
        public PipeWorkerErrorEventArgs(object obj)
        {
            this.Object = obj;
        }
    }
}
