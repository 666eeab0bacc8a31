/*
 * Shared no-op delegates taking zero, one or two object arguments.
 */
using System;

namespace Jalsalio.UI.Utils
{
    public class Functions
    {
        public static readonly Action Empty = () => { };
        public static readonly Action<object> Empty1Arg = (argument) => { };
        public static readonly Action<object, object> Empty2Args = (argument1, argument2) => { };
    }
}
