/*
 * Design-time view model that sets a fixed JSON bag path and starts loading it on a worker task.
 */
namespace iPropertyBagExplorer.viewmodel {
    using System.Threading.Tasks;

    public class PropertyBagVMDesignTime : PropertyBagVM {
        public PropertyBagVMDesignTime():base() {
            _bagFilePath = @"C:\projects\iPropertyBagExplorer\bin\Debug\160622-fred-sample-bag.json";
            Task.Run(() => LoadSelectedFile());
        }
    }
}
