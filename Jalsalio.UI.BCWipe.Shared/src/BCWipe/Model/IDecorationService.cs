/*
 * Defines the argument objects carried by events: a received packet wrapping a deserialized family
 * object, a pipe worker error wrapping any object, and a non-working state notice with a shutdown
 * flag, reason and optional message. The first two format themselves through the wrapped object's
 * ToString.
 */
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Windows;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model
{
	public class PacketReceivedEventArgs
	{
		public const PacketReceivedEventArgs Empty = null;

		public DAL.BCWipeFamilyJsonDalObject Object { get; set; }

		public PacketReceivedEventArgs(DAL.BCWipeFamilyJsonDalObject obj)
		{
			Object = obj;
		}

		public override string ToString()
		{
			return Object.ToString();
		}
	}

	public class PipeWorkerErrorEventArgs
	{
		public object Object { get; set; }

		public PipeWorkerErrorEventArgs(object obj)
		{
			Object = obj;
		}

		public override string ToString()
		{
			return Object.ToString();
		}
	}

	public class NonWorkingStateEventArgs
	{
		public bool ShutdownRequired { get; set; }

		/// <summary>
		/// The constructor assigns Reason on every construction, so this initializer has no lasting
		/// effect; the constructor parameter's own default is also General.
		/// </summary>
		public NonWorkingStateReason Reason { get; set; } = NonWorkingStateReason.General;

		public string Message { get; set; }

		public NonWorkingStateEventArgs(bool shutdownRequired, NonWorkingStateReason reason = NonWorkingStateReason.General, string message = null)
		{
			ShutdownRequired = shutdownRequired;
			Reason = reason;
			Message = message;
		}

		public enum NonWorkingStateReason
		{
			/// <summary>
			/// Numbering starts at 1, so the zero value of this enum is none of the named reasons.
			/// </summary>
			General = 1,
			InvalidJsonReceived = 2,
			InvalidLicense = 3
		}
	}
}
