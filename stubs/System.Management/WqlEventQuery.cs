/*
 * Stand-in for WMI, which these machines lack: the event queries a watcher is given. Only the
 * event class and the polling interval are used; the condition is kept as text.
 */
namespace System.Management {
    public class EventQuery {
    }

    public class WqlEventQuery : EventQuery {
        #region Properties

        /// <summary>
        /// Gets or sets the event class, __InstanceCreationEvent or __InstanceDeletionEvent.
        /// </summary>
        public string EventClassName { get; set; }

        /// <summary>
        /// Gets or sets how often the watcher polls for instances.
        /// </summary>
        public TimeSpan WithinInterval { get; set; }

        /// <summary>
        /// Gets or sets the WQL condition the events must meet.
        /// </summary>
        public string Condition { get; set; }

        #endregion
    }
}
