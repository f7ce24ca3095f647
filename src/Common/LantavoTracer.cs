/*
 * Every method here ends in Trace.TraceInformation, TraceWarning or TraceError, so output reaches
 * whichever listeners are registered at run time; the exception helpers write at error level.
 */
namespace De.Lantavo.Common
{
    using System;
    using System.Diagnostics;
    /// <summary>
    /// Writes the trace through <see cref="Trace"/>.
    /// </summary>
    public static class LantavoTracer
    {
        public static void TraceInfo(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }
        public static void TraceWarning(string format, params object[] args)
        {
            Trace.TraceWarning(format, args);
        }
        public static void TraceError(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }
        public static void TraceException(Exception exception)
        {
            // Formatting the exception through {0} uses its ToString, stack trace included, unlike
            // TraceExceptionMessageAndType.
            TraceError("{0}", exception);
        }
        public static void TraceExceptionMessageAndType(Exception exception)
        {
            TraceError("{0}", exception.MessageAndType());
        }
        public static void TraceThisCannotHappen(string message)
        {
            TraceError("This cannot happen: {0}", message);
        }
    }
}
