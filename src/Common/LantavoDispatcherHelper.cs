namespace De.Lantavo.Common
{
    using System;
    using System.Threading.Tasks;
    /// <summary>
    /// There is no UI dispatcher in this library, so the actions run on the thread pool.
    /// </summary>
    public static class LantavoDispatcherHelper
    {
        public static Task RunNormalPriorityAsync(Action action)
        {
            return Task.Run(action);
        }
    }
}
