/*
 * Checks and stores three collaborators, registers the instance as a download acceptor, and starts
 * task executors on start-up and on logon changes. A derived constructor hands its executors over
 * through FinalizeConstructor, and logon changes are observed only from then on. By default the
 * download methods decline, returning null and false, so derived controllers override them for
 * their own categories.
 */
namespace De.Lantavo.Client.Common.Controllers
{
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using System;
    using System.ComponentModel;
    /// <summary>
    /// Base of the client's controllers: keeps the server connection, accepts downloads and runs
    /// its executors on start-up and when the logon state changes.
    /// </summary>
    public abstract class LantavoController : INotifyPropertyChanged, ILantavoDownloadAcceptor
    {
        private LantavoTaskExecutionHelper _executorOnLoggedOff;
        private LantavoTaskExecutionHelper _executorOnLoggedOn;
        protected LantavoController(ILantavoCommunicationContext communicationContext, ILantavoChangesManager changesManager, ILantavoConnectionController connectionController)
        {
            // Null collaborators fail here, before the instance is registered with the context.
            if (communicationContext == null)
            {
                throw new ArgumentNullException("communicationContext");
            }
            if (changesManager == null)
            {
                throw new ArgumentNullException("changesManager");
            }
            if (connectionController == null)
            {
                throw new ArgumentNullException("connectionController");
            }
            CommunicationContext = communicationContext;
            ChangesManager = changesManager;
            ConnectionController = connectionController;
            // From here on the context can offer downloads to this instance through
            // GetDownloadPath and InformDownloadFinished.
            CommunicationContext.RegisterDownloadAcceptor(this);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected ILantavoCommunicationContext CommunicationContext { get; }
        protected ILantavoChangesManager ChangesManager { get; }
        protected ILantavoConnectionController ConnectionController { get; }
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public virtual Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic)
        {
            // The null result tells the context that this acceptor does not take the download; an
            // override returns a path and an overwrite flag instead.
            return this.GetDownloadPathUnhandled(interactionCategory);
        }
        public virtual bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath)
        {
            // False means not handled, so the finished download is left to other acceptors.
            return this.InformDownloadFinishedUnhandled(interactionCategory);
        }
        /// <summary>
        /// Runs the first executor now and the others when the logon state changes to theirs; null ones are skipped.
        /// </summary>
        protected void FinalizeConstructor(LantavoTaskExecutionHelper executorOnStartup, LantavoTaskExecutionHelper executorOnLoggedOff, LantavoTaskExecutionHelper executorOnLoggedOn)
        {
            // The executors are stored before subscribing, so a change raised right after the
            // subscription finds them.
            _executorOnLoggedOff = executorOnLoggedOff;
            _executorOnLoggedOn = executorOnLoggedOn;
            ConnectionController.IsLoggedOnChanged += ConnectionController_IsLoggedOnChanged;
            // Execute starts the worker on the thread pool without waiting; the task is discarded,
            // and the helper traces worker exceptions instead of throwing them.
            executorOnStartup?.Execute();
        }
        private void ConnectionController_IsLoggedOnChanged(object sender, EventArgs e)
        {
            // Chosen by the state at handling time, not by the event; while a helper's previous
            // run is still going, Execute returns that task instead of starting again, so rapid
            // changes merge into one run.
            var executor = ConnectionController.IsLoggedOn ? _executorOnLoggedOn : _executorOnLoggedOff;
            executor?.Execute();
        }
    }
}
