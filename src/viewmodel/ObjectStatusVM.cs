namespace iPropertyBagExplorer.viewmodel
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using dorsato.root;

    /// <summary>
    /// View model over one iObjectStatus that keeps four category filters (errors, warnings,
    /// success, unknown) and exposes the filtered message list. Filter changes raise StatusMessages
    /// so bound lists refresh.
    /// </summary>
    public class ObjectStatusVM : XObjectNotifier
    {



        #region fields

        protected iObjectStatus _objStatus = null;

        private ICommand _resetCommand = null;
        protected bool _includeErrors = true;
        protected bool _includeWarnings = true;
        protected bool _includeSuccess = true;
        protected bool _includeUnknown = true;

        /// <summary>
        /// Snapshot of the four filter flags written by SaveMessageFilter and read back by
        /// RestoreMessageFilter. All true by default, so a restore without a prior save turns every
        /// filter on.
        /// </summary>
        protected bool _saveIncludeErrors = true;
        protected bool _saveIncludeWarnings = true;
        protected bool _saveIncludeSuccess = true;
        protected bool _saveIncludeUnknown = true;

        #endregion

        #region construction

        public ObjectStatusVM()
        { }

        #endregion

        #region commands

        /// <summary>
        /// command to reset the status (resets the object status and the status messages
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    _resetCommand = new CommandExecuter(
                        () =>
                        {
                            if (this._objStatus == null) return;
                            _objStatus.Reset();
                            // A null property name raises change for every property, so all
                            // bindings re-read after the reset.
                            NotifyPropertyChanged((string)null);
                        }
                        );

                }
                return _resetCommand;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// construction wit an object status object as parent object
        /// </summary>
        /// <param name="objStatus"></param>
        public ObjectStatusVM(iObjectStatus objStatus)
        {
            this._objStatus = objStatus;

            // The message list event is hooked here, so the list refreshes when messages change
            // outside this view model.
            SubscribeUnsubscribeToMessageEvents(true);
        }

        /// <summary>
        /// changed subscribes or unsubscribes to the message listwhenever the object changes
        /// </summary>
        /// <param name="subscribe"></param>
        private void SubscribeUnsubscribeToMessageEvents(bool subscribe)
        {
            // Nothing is hooked when the status or its message list is null; the matching
            // unsubscribe is skipped the same way.
            if (this._objStatus == null || this._objStatus.MessageList == null) return;

            if (subscribe)
                _objStatus.MessageList.CollectionChangedInternal += MessageList_CollectionChangedInternal;
            else
                _objStatus.MessageList.CollectionChangedInternal -= MessageList_CollectionChangedInternal;
        }

        /// <summary>
        /// the status object
        /// </summary>
        public iObjectStatus StatusObject
        {
            get
            {
                return this._objStatus;
            }
            set
            {
                if (value == this._objStatus) return;
                // Unhook from the old status before swapping, else its list keeps this view model
                // alive and keeps firing into it.
                SubscribeUnsubscribeToMessageEvents(false);
                this._objStatus = value;
                SubscribeUnsubscribeToMessageEvents(true);
                this.NotifyPropertyChanged(() => StatusObject);
            }
        }
        private void MessageList_CollectionChangedInternal(object sender, List<iStatusMessage> list)
        {
            // Only StatusMessages is raised; the filter flags are unaffected by list changes.
            this.NotifyPropertyChanged(() => StatusMessages);

        }
        /// <summary>
        /// True only when all four filters are on; this decides whether StatusMessages returns the
        /// source list or a copy.
        /// </summary>
        private bool IncludeAll
        {
            get
            {
                if (_includeErrors && _includeSuccess && _includeUnknown && _includeWarnings)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// the status messages contained in the status object
        /// </summary>
        public IList<iStatusMessage> StatusMessages
        {
            get
            {
                if (this._objStatus == null) return null;

                var originalList = _objStatus.MessageList;
                // With every filter on, the live source list is returned itself, not a copy.
                if (this.IncludeAll)
                {
                    // if no filters are on then return thefull list
                    return originalList;
                }

                // With any filter off, a new list is built in the fixed order errors, warnings,
                // success, unknown, so the source order is not kept. For example, with warnings
                // off, two errors, one success and no unknown give three entries: errors first,
                // then the success. With all filters off the list is empty, not null.
                iObjectStatusMessageList filteredList = new iObjectStatusMessageList();

                if (this._includeErrors)
                {
                    filteredList.AddRange(this._objStatus.ErrorMessages);
                }
                if (_includeWarnings)
                {
                    filteredList.AddRange(this._objStatus.WarningMessages);
                }

                if (_includeSuccess)
                {
                    filteredList.AddRange(this._objStatus.OkMessages);
                }

                if (_includeUnknown)
                {
                    filteredList.AddRange(this._objStatus.UnknownMessages);
                }
                return filteredList;
            }
        }


        /// <summary>
        /// Clears all four filters so StatusMessages yields an empty list. Call SaveMessageFilter
        /// first if the filters must be restored later.
        /// </summary>
        internal void ExcludeAllMessages()
        {
            // The Include* properties are not raised here, so checkboxes bound to them keep their
            // old state until RestoreMessageFilter raises them.
            this._includeErrors = this._includeSuccess = this._includeUnknown = this._includeWarnings = false;
            NotifyPropertyChanged(() => StatusMessages);
        }

        internal void SaveMessageFilter()
        {
            _saveIncludeErrors = _includeErrors;
            _saveIncludeWarnings = _includeWarnings;
            _saveIncludeSuccess = _includeSuccess;
            _saveIncludeUnknown = _includeUnknown;
        }
        /// <summary>
        /// Restores the saved flags and raises each Include* property and StatusMessages.
        /// </summary>
        internal void RestoreMessageFilter()
        {
            _includeErrors = _saveIncludeErrors;
            _includeWarnings = _saveIncludeWarnings;
            _includeSuccess = _saveIncludeSuccess;
            _includeUnknown = _saveIncludeUnknown;
            NotifyPropertyChanged(() => IncludeWarnings);
            NotifyPropertyChanged(() => IncludeErrors);
            NotifyPropertyChanged(() => IncludeSuccess);
            NotifyPropertyChanged(() => IncludeUnknown);
            NotifyPropertyChanged(() => StatusMessages);
        }

        /// <summary>
        /// flag determining that errors messages are included in the message view
        /// </summary>
        public bool IncludeErrors
        {
            get
            {
                return this._includeErrors;
            }
            set
            {
                // Setting the same value is ignored, so no change events are raised.
                if (value == this._includeErrors) return;
                this._includeErrors = value;
                NotifyPropertyChanged(() => IncludeErrors);
                NotifyPropertyChanged(() => StatusMessages);
            }
        }

        /// <summary>
        /// flag determining that success messages are included in the message view
        /// </summary>
        public bool IncludeSuccess
        {
            get
            {
                return this._includeSuccess;
            }
            set
            {
                if (value == this._includeSuccess) return;
                this._includeSuccess = value;
                NotifyPropertyChanged(() => IncludeSuccess);
                NotifyPropertyChanged(() => StatusMessages);
            }
        }

        /// <summary>
        /// flag determining that unknown messages are included in the message view
        /// </summary>
        public bool IncludeUnknown
        {
            get
            {
                return this._includeUnknown;
            }
            set
            {
                if (value == this._includeUnknown) return;
                this._includeUnknown = value;
                NotifyPropertyChanged(() => IncludeUnknown);
                NotifyPropertyChanged(() => StatusMessages);
            }
        }

        /// <summary>
        /// flag determining that warning messages are included in the message view
        /// </summary>
        public bool IncludeWarnings
        {
            get
            {
                return this._includeWarnings;
            }
            set
            {
                if (value == this._includeWarnings) return;
                this._includeWarnings = value;
                NotifyPropertyChanged(() => IncludeWarnings);
                NotifyPropertyChanged(() => StatusMessages);
            }
        }


        private void RaiseEvents()
        {
            this.NotifyPropertyChanged(() => StatusObject);
            this.NotifyPropertyChanged(() => StatusMessages);
        }
        /// <summary>
        /// add an error to the object status object 
        /// </summary>
        /// <param name="msg"></param>
        public void AddError(string msg)
        {
            // Adding is silently ignored when there is no status object.
            if (this._objStatus == null) return;

            this._objStatus.AddError(msg);
            RaiseEvents();
        }

        /// <summary>
        /// add a warning to the object status object 
        /// </summary>
        /// <param name="msg"></param>
        public void AddWarning(string msg)
        {
            if (this._objStatus == null) return;

            this._objStatus.AddWarning(msg);
            RaiseEvents();
        }

        /// <summary>
        /// add a success message to the object status object 
        /// </summary>
        /// <param name="msg"></param>
        public void AddSuccess(string msg)
        {
            if (this._objStatus == null) return;

            this._objStatus.AddSuccess(msg);
            RaiseEvents();
        }

        /// <summary>
        /// reset the status object
        /// </summary>
        public void Reset()
        {
            if (this._objStatus == null) return;
            this._objStatus.Reset();
            this.NotifyPropertyChanged(() => StatusObject);
            this.NotifyPropertyChanged(() => StatusMessages);
        }

        /// <summary>
        /// raise all object events
        /// </summary>
        public void RaiseStatusChanged()
        {
            this.NotifyPropertyChanged(() => StatusObject);
            this.NotifyPropertyChanged(() => StatusMessages);
            // Also makes the status object raise its own property changes, for bindings made
            // directly to it.
            if (this._objStatus != null) this._objStatus.RaiseAllPropertiesChanged();
        }
        #endregion
    }
}
