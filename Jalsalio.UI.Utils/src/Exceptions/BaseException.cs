/*
 * Root of the library's exception types; the inner-exception-only constructor leaves the message
 * empty.
 */
using System;

namespace Jalsalio.UI.Utils.Exceptions
{
    public class BaseException : Exception
    {
        public BaseException(string message) : base(message) { }
        public BaseException(string message, Exception innerException) : base(message, innerException) { }
        public BaseException(Exception innerException) : base(string.Empty, innerException) { }
    }
}
