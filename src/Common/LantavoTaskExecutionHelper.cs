namespace De.Lantavo.Common
{
    using System;
    using System.Threading.Tasks;
    /// <summary>
    /// Runs one worker on the thread pool, at most once at a time.
    /// </summary>
    public class LantavoTaskExecutionHelper
    {
        private readonly object _lock = new object();
        private readonly string _name;
        private Func<Task> _worker;
        private Task _running = Task.CompletedTask;
        public LantavoTaskExecutionHelper(string name)
        {
            _name = name;
        }
        public LantavoTaskExecutionHelper SetWorker(Func<Task> worker)
        {
            _worker = worker;
            return this;
        }
        /// <summary>
        /// Starts the worker, or returns the running task while it runs.
        /// </summary>
        public Task Execute()
        {
            lock (_lock)
            {
                if (_running.IsCompleted)
                {
                    _running = Task.Run(RunWorkerAsync);
                }
                return _running;
            }
        }
        private async Task RunWorkerAsync()
        {
            try
            {
                await _worker();
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceError("Worker {0} failed.", _name);
                LantavoTracer.TraceException(ex);
            }
        }
    }
}
