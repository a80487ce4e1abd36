/*
 * Stand-in for WMI, which these machines lack: from Start until Stop the watcher lists the USB
 * device directory every WithinInterval (/sys/bus/usb/devices, or the directory named by the
 * USB_DEVICES_DIR environment variable) and raises EventArrived on its own thread once for each
 * entry that appeared since the last pass (__InstanceCreationEvent) or vanished
 * (__InstanceDeletionEvent). Entries present at Start raise nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Management {
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs {
    }

    public class ManagementEventWatcher {
        #region Constants

        private const string USB_DEVICES_DIR_VARIABLE = "USB_DEVICES_DIR";
        private const string USB_DEVICES_DIR = "/sys/bus/usb/devices";
        private const string CREATION_EVENT = "__InstanceCreationEvent";

        #endregion

        #region Fields

        private readonly WqlEventQuery query;
        private ManualResetEvent stopSignal;
        private Thread pollingThread;

        #endregion

        #region Constructors

        /// <summary>
        /// Binds the watcher to a scope and an event query.
        /// </summary>
        public ManagementEventWatcher(ManagementScope scope, EventQuery query) {
            this.query = (WqlEventQuery)query;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised on the polling thread for each entry that appears or vanishes.
        /// </summary>
        public event EventArrivedEventHandler EventArrived;

        #endregion

        #region PublicMethods

        /// <summary>
        /// Takes the entries present now and starts polling.
        /// </summary>
        public void Start() {
            string directory = Environment.GetEnvironmentVariable(USB_DEVICES_DIR_VARIABLE) ?? USB_DEVICES_DIR;
            HashSet<string> seen = ListEntries(directory);
            stopSignal = new ManualResetEvent(false);
            ManualResetEvent signal = stopSignal;
            pollingThread = new Thread(() => Poll(directory, seen, signal)) { IsBackground = true };
            pollingThread.Start();
        }

        /// <summary>
        /// Stops polling; once it returns, no further event is raised.
        /// </summary>
        public void Stop() {
            if (stopSignal != null) {
                stopSignal.Set();
                if (pollingThread != Thread.CurrentThread) {
                    pollingThread.Join();
                }
                stopSignal = null;
            }
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Each pass compares the directory with the last one and raises an event per entry that
        /// the query's event class asks for.
        /// </summary>
        private void Poll(string directory, HashSet<string> seen, ManualResetEvent signal) {
            bool creation = query.EventClassName == CREATION_EVENT;
            while (!signal.WaitOne(query.WithinInterval)) {
                HashSet<string> current = ListEntries(directory);
                int changes = (creation ? current.Except(seen) : seen.Except(current)).Count();
                for (int index = 0; index < changes; index++) {
                    EventArrivedEventHandler handler = EventArrived;
                    if (handler != null && !signal.WaitOne(0)) {
                        handler(this, new EventArrivedEventArgs());
                    }
                }
                seen = current;
            }
        }

        /// <summary>
        /// Lists the names in the directory; a missing directory has none.
        /// </summary>
        private static HashSet<string> ListEntries(string directory) {
            if (!Directory.Exists(directory)) {
                return new HashSet<string>();
            }
            return new HashSet<string>(Directory.GetFileSystemEntries(directory).Select(Path.GetFileName));
        }

        #endregion
    }
}
