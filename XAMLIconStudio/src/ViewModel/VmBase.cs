/*
 * Extends the MVVM Light base view model with a VmEvent that subclasses raise through OnVmEvent,
 * either from an action or from ready-made arguments.
 */
using XAMLIconStudio.ViewModel.Enums;

namespace XAMLIconStudio.ViewModel {
    public class VmBase : GalaSoft.MvvmLight.ViewModelBase {
        public delegate void VmEventHandler(object sender, VmEventArgs args);

        public event VmEventHandler VmEvent;

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise it wraps the action in new
        /// VmEventArgs.
        /// </summary>
        protected void OnVmEvent(VmEventAction action) {
            if(VmEvent == null) return;
            VmEvent(this, new VmEventArgs(action));
        }
        protected void OnVmEvent(VmEventArgs args) {
            if(VmEvent == null) return;
            VmEvent(this, args);
        }
    }
}
