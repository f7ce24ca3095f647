/*
 * Formats exception messages with the invariant culture, so numbers read the same on every
 * machine, and reads member names from lambda expressions.
 */
namespace De.Lantavo.Common
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    public static class LantavoNewToolsPortable
    {
        public static string ExceptionFormat(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
        /// <summary>
        /// Returns the name of the member that the expression reads.
        /// </summary>
        public static string GetMemberName<T>(Expression<Func<T>> expression)
        {
            // Only a lambda whose body is a member access works: () => x.Name gives "Name", and
            // any other body fails the cast with InvalidCastException.
            return ((MemberExpression)expression.Body).Member.Name;
        }
        public static string GetMemberName<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            // Same, for a lambda that takes the instance: p => p.Size gives "Size".
            return ((MemberExpression)expression.Body).Member.Name;
        }
    }
}
