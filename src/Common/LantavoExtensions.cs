/*
 * Raises an event only when it has subscribers, and formats an exception as its message followed
 * by its full type name in parentheses.
 */
namespace De.Lantavo.Common
{
    using System;
    public static class LantavoExtensions
    {
        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        public static string MessageAndType(this Exception exception)
        {
            return string.Format("{0} ({1})", exception.Message, exception.GetType().FullName);
        }
    }
}
