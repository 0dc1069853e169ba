/*
 * Keeps a task's status messages in one list in the order they were added, together with a task
 * status that raises a property change only when it really changes. Every add and every reset
 * fires the list's CollectionChangedInternal event once, so a listener learns of each change and
 * can rebuild its own view of the list. The per-status properties filter that one list on each
 * read and return a new list each time, keeping the order of adding.
 */
using System.Collections.Generic;
using System.Linq;
using iPropertyBagExplorer;

namespace dorsato.root
{
    /// <summary>
    /// The list passed in is the changed message list itself, which is also the sender.
    /// </summary>
    public delegate void StatusMessageListChangedHandler(object sender, List<iStatusMessage> list);

    /// <summary>
    /// One status message: its final status and its text.
    /// </summary>
    public class iStatusMessage
    {
        public iStatusMessage(iStatusFinal status, string message)
        {
            Status = status;
            Message = message;
        }

        public iStatusFinal Status { get; }
        public string Message { get; }
    }

    /// <summary>
    /// The messages of an iObjectStatus; CollectionChangedInternal tells when the status added a
    /// message or was reset.
    /// </summary>
    public class iObjectStatusMessageList : List<iStatusMessage>
    {
        public event StatusMessageListChangedHandler CollectionChangedInternal;

        internal void RaiseCollectionChanged()
        {
            // The list is passed both as sender and as argument, so a handler needs no cast to
            // read it.
            CollectionChangedInternal?.Invoke(this, this);
        }
    }

    /// <summary>
    /// The status of a task: its messages and its task status.
    /// </summary>
    public class iObjectStatus : XObjectNotifier
    {
        protected iTaskStatus _taskStatus = iTaskStatus.initialized;
        private readonly iObjectStatusMessageList _messageList = new iObjectStatusMessageList();

        public iObjectStatusMessageList MessageList
        {
            get { return _messageList; }
        }

        public iTaskStatus Status
        {
            get { return _taskStatus; }
            set
            {
                // An unchanged value returns early, so setting the same status twice raises no
                // notification.
                if (value == _taskStatus) return;
                _taskStatus = value;
                NotifyPropertyChanged();
            }
        }

        public IList<iStatusMessage> ErrorMessages
        {
            get { return MessagesOf(iStatusFinal.inError); }
        }

        public IList<iStatusMessage> WarningMessages
        {
            get { return MessagesOf(iStatusFinal.warning); }
        }

        public IList<iStatusMessage> OkMessages
        {
            get { return MessagesOf(iStatusFinal.ok); }
        }

        public IList<iStatusMessage> UnknownMessages
        {
            get { return MessagesOf(iStatusFinal.unknown); }
        }

        public void AddError(string message)
        {
            AddMessage(iStatusFinal.inError, message);
        }

        public void AddWarning(string message)
        {
            AddMessage(iStatusFinal.warning, message);
        }

        public void AddSuccess(string message)
        {
            AddMessage(iStatusFinal.ok, message);
        }

        /// <summary>
        /// Clears the messages and sets the task status back to initialized.
        /// </summary>
        public void Reset()
        {
            _messageList.Clear();
            Status = iTaskStatus.initialized;
            // The list is cleared and the status set before the event is raised, so a handler
            // already sees the empty list and the initialized status.
            _messageList.RaiseCollectionChanged();
        }

        public void RaiseAllPropertiesChanged()
        {
            // A null property name, by the common data-binding convention, stands for every
            // property, so bound views re-read them all.
            NotifyPropertyChanged((string)null);
        }

        private void AddMessage(iStatusFinal status, string message)
        {
            _messageList.Add(new iStatusMessage(status, message));
            _messageList.RaiseCollectionChanged();
        }

        private IList<iStatusMessage> MessagesOf(iStatusFinal status)
        {
            // ToList gives a fresh copy: a later add does not show in a list taken earlier. With
            // no matching message it is empty, never null.
            return _messageList.Where(m => m.Status == status).ToList();
        }
    }
}
