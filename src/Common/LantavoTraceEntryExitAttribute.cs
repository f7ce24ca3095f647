namespace De.Lantavo.Common
{
    using System;
    /// <summary>
    /// Marks a method or constructor whose entry and exit are of interest to the trace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class LantavoTraceEntryExitAttribute : Attribute
    {
    }
}
