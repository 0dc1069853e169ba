using System.Collections.Generic;
using System.Linq;
using dorsato.root;
using iPropertyBagExplorer.viewmodel;
using Xunit;

namespace iPropertyBagExplorer.Tests
{
    public class ObjectStatusTests
    {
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
            Assert.Equal(new[] { "error 1", "error 2", "success" }, vm.StatusMessages.Select(m => m.Message));

            vm.IncludeErrors = vm.IncludeSuccess = vm.IncludeUnknown = false;
            Assert.Empty(vm.StatusMessages);
        }

        [Fact]
        public void ResetCommand_EmptiesTheListAndResetsTheTaskStatus()
        {
            ObjectStatusVM vm = NewStatusWithMessages(out iObjectStatus status);
            status.Status = iTaskStatus.inError;

            vm.ResetCommand.Execute(null);

            Assert.Empty(vm.StatusMessages);
            Assert.Equal(iTaskStatus.initialized, status.Status);
        }

        [Fact]
        public void AddingThroughTheStatus_RaisesStatusMessagesOnTheViewModel()
        {
            var status = new iObjectStatus();
            var vm = new ObjectStatusVM(status);
            var raised = new List<string>();
            vm.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            status.AddWarning("late warning");

            Assert.Equal(new[] { "StatusMessages" }, raised);
            Assert.Equal("late warning", vm.StatusMessages.Single().Message);
        }
    }
}
