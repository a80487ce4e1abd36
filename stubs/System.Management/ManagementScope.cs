/*
 * Stand-in for WMI, which these machines lack: the scope a watcher is bound to and its connection
 * options. Nothing is connected.
 */
namespace System.Management {
    public class ManagementScope {
        #region Constructors

        /// <summary>
        /// Takes the WMI namespace path, such as root\CIMV2; every path watches the same devices.
        /// </summary>
        /// <param name="path">The namespace path.</param>
        public ManagementScope(string path) {
            Options = new ConnectionOptions();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the options used for the connection.
        /// </summary>
        public ConnectionOptions Options { get; private set; }

        #endregion
    }

    public class ConnectionOptions {
        #region Properties

        /// <summary>
        /// Gets or sets whether privileges are enabled for the connection.
        /// </summary>
        public bool EnablePrivileges { get; set; }

        #endregion
    }
}
