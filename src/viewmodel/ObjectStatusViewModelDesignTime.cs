/*
 * Supplies design-time sample data: a view model whose status is preloaded with two error
 * messages, one warning, one success message and a running task status.
 */
using dorsato.root;

namespace iPropertyBagExplorer.viewmodel
{
    public class ObjectStatusViewModelDesignTime : ObjectStatusVM
    {
        #region construction

        public ObjectStatusViewModelDesignTime()
        {
            InitTestObject();
        }

        private void InitTestObject()
        {
            // Sets the field directly instead of through StatusObject, so no message-list
            // subscription or property-change notification happens.
            this._objStatus = new ObjectStatusDesignTime();
        }
        #endregion

    }
    public class ObjectStatusDesignTime : iObjectStatus
    {
        #region construction

        public ObjectStatusDesignTime()
        {
            this.InitTestObject();
        }

        private void InitTestObject()
        {
            AddError("sample error message 1");
            AddError("sample error message 2");

            AddWarning("sample warning message");

            AddSuccess("sample success message");

            this._taskStatus = iTaskStatus.running;
        }
        #endregion


    }
}
