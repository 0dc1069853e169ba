/*
 * Checks ObjectStatusVM over an iObjectStatus holding four messages added in the order error,
 * warning, success, error. The tests cover which messages the include filters let through and in
 * what order, the restoring of a saved filter, the reset command, and that a message added
 * straight to the status object reaches the view model as a StatusMessages change. Private filter
 * methods are reached by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using dorsato.root;
using iPropertyBagExplorer.viewmodel;
using Xunit;

namespace iPropertyBagExplorer.Tests
{
    public class ObjectStatusTests
    {
        /// <summary>
        /// The status object is handed out as well, so a test can change it directly and watch the
        /// view model follow.
        /// </summary>
        private static ObjectStatusVM NewStatusWithMessages(out iObjectStatus status)
        {
            status = new iObjectStatus();
            status.AddError("error 1");
            status.AddWarning("warning");
            status.AddSuccess("success");
            status.AddError("error 2");
            return new ObjectStatusVM(status);
        }

        [Fact]
        public void Filters_GiveErrorsWarningsSuccessInThatOrder_AndNothingWhenAllAreOff()
        {
            ObjectStatusVM vm = NewStatusWithMessages(out _);
            Assert.Equal(new[] { "error 1", "warning", "success", "error 2" }, vm.StatusMessages.Select(m => m.Message));

            vm.IncludeWarnings = false;
            // With every filter on, the order of adding holds, but once warnings are off the list
            // comes grouped by status, errors then success, so "error 2" moves ahead of "success".
            Assert.Equal(new[] { "error 1", "error 2", "success" }, vm.StatusMessages.Select(m => m.Message));

            vm.IncludeErrors = vm.IncludeSuccess = vm.IncludeUnknown = false;
            Assert.Empty(vm.StatusMessages);
        }

        [Fact]
        public void RestoreMessageFilter_AfterExcludeAllMessages_RaisesAndGivesTheSavedMessages()
        {
            ObjectStatusVM vm = NewStatusWithMessages(out _);
            vm.IncludeWarnings = false;
            // These private methods are called through reflection: the filter that hides warnings
            // is saved first, and only then is everything excluded.
            foreach (string name in new[] { "SaveMessageFilter", "ExcludeAllMessages" })
                typeof(ObjectStatusVM).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            Assert.Empty(vm.StatusMessages);
            var raised = new List<string>();
            vm.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // The restore must bring back the saved filter, not all messages, so the warning stays
            // hidden, and it must raise StatusMessages so that bound views refresh.
            typeof(ObjectStatusVM).GetMethod("RestoreMessageFilter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            Assert.Contains("StatusMessages", raised);
            Assert.Equal(new[] { "error 1", "error 2", "success" }, vm.StatusMessages.Select(m => m.Message));
        }

        [Fact]
        public void ResetCommand_EmptiesTheListAndResetsTheTaskStatus()
        {
            ObjectStatusVM vm = NewStatusWithMessages(out iObjectStatus status);
            status.Status = iTaskStatus.inError;

            // The command clears the status object's messages and also sets its task status back
            // from inError to initialized.
            vm.ResetCommand.Execute(null);

            Assert.Empty(vm.StatusMessages);
            Assert.Equal(iTaskStatus.initialized, status.Status);
            new ObjectStatusVM().Reset();
        }

        [Fact]
        public void AddingThroughTheStatus_RaisesStatusMessagesOnTheViewModel()
        {
            var status = new iObjectStatus();
            var vm = new ObjectStatusVM(status);
            var raised = new List<string>();
            vm.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // Only the status object is touched here; the view model learns of the message through
            // the list's change event.
            status.AddWarning("late warning");

            // Exactly one notification is expected for one added message, so an add must not raise
            // StatusMessages twice.
            Assert.Equal(new[] { "StatusMessages" }, raised);
            Assert.Equal("late warning", vm.StatusMessages.Single().Message);
        }
    }
}
