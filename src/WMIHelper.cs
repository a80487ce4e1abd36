/*
 * Watches WMI for USB controller devices appearing or disappearing and forwards each event to a
 * caller's delegate. Each registration method builds a query in root\CIMV2, stores the watcher in
 * its field and starts it. DetachUSBHandler stops whichever watchers are stored.
 */
using System;
using System.Management;

namespace TordeLio.CommonMiddleware.CommonUtility.Net {
    public class WMIHelper {
        #region Fields
        /// <summary>
        /// One watcher per direction. A second call to the matching method stops and replaces the
        /// stored one, and DetachUSBHandler stops the one held here.
        /// </summary>
        ManagementEventWatcher addEventManagerWatch = null;
        ManagementEventWatcher removeEventManagerWatch = null;
        #endregion

        #region Delegates

        /// <summary>
        /// Its signature matches EventArrivedEventHandler, so callbacks can be wrapped as one; e
        /// arrives at run time as EventArrivedEventArgs.
        /// </summary>
        public delegate void DelegateUSBAdded(object sender, EventArgs e);

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the USB handler.
        /// </summary>
        /// <param name="usbAddedCallback">The usb added callback.</param>
        public void AddUSBHandler(DelegateUSBAdded usbAddedCallback) {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            scope.Options.EnablePrivileges = true;
            // A one-second WITHIN interval makes WMI poll for new instances each second, so an
            // event can lag the plug-in by up to that long.
            WqlEventQuery query = new WqlEventQuery {
                EventClassName = "__InstanceCreationEvent",
                WithinInterval = new TimeSpan(0, 0, 1),
                Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
            };
            if (addEventManagerWatch != null) {
                addEventManagerWatch.Stop();
            }
            addEventManagerWatch = new ManagementEventWatcher(scope, query);
            addEventManagerWatch.EventArrived += new EventArrivedEventHandler(usbAddedCallback);
            // Events are raised on a thread other than the caller's, so UI code in the callback
            // must marshal back.
            addEventManagerWatch.Start();
        }

        /// <summary>
        /// Removes the USB handler.
        /// </summary>
        /// <param name="usbRemoveCallback">The usb remove callback.</param>
        public void RemoveUSBHandler(DelegateUSBAdded usbRemoveCallback) {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            scope.Options.EnablePrivileges = true;
            WqlEventQuery query = new WqlEventQuery {
                EventClassName = "__InstanceDeletionEvent",
                WithinInterval = new TimeSpan(0, 0, 1),
                Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
            };
            // Same setup as AddUSBHandler but for deletion events, kept in a separate watcher so
            // both directions can run at once.
            if (removeEventManagerWatch != null) {
                removeEventManagerWatch.Stop();
            }
            removeEventManagerWatch = new ManagementEventWatcher(scope, query);
            removeEventManagerWatch.EventArrived += new EventArrivedEventHandler(usbRemoveCallback);
            removeEventManagerWatch.Start();
        }

        /// <summary>
        /// Detaches the USB handler.
        /// </summary>
        public void DetachUSBHandler() {
            if (addEventManagerWatch != null) {
                addEventManagerWatch.Stop();
            }
            if (removeEventManagerWatch != null) {
                removeEventManagerWatch.Stop();
            }
        }

        #endregion
    }
}
