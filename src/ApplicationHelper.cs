/*
 * Bundles process-wide desktop helpers: finding and raising an already running copy of the app,
 * testing the Administrators role, shrinking element sizes on high-DPI screens, asking Windows to
 * keep the display awake, listing serial ports and checking network state. Network polling runs on
 * one background thread that writes liveNetworkState, which LiveNetworkState exposes.
 * BeginCheckNetworkConnectionAlive starts that thread and EndCheckNetworkConnectionAlive clears
 * the flag its loop tests. Window raising and the execution state go through NativeMethods into
 * user32 and kernel32.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace TordeLio.CommonMiddleware.CommonUtility.Net {
    public class ApplicationHelper {
        #region Constants

        /// <summary>
        /// Win32 ShowWindow command that activates the window and shows it at its current size and
        /// position.
        /// </summary>
        private const int SW_SHOW = 5;
        private const int HUNDRED = 100;
        /// <summary>
        /// 96 DPI is the baseline that WPF device-independent units are defined against.
        /// </summary>
        private const double NINETY_SIX = 96.0;

        #endregion

        #region Fields

        /// <summary>
        /// Static state shared between callers and the polling thread: the thread itself, the last
        /// observed network state, the flag that keeps the loop running and the sleep in
        /// milliseconds.
        /// </summary>
        private static Thread liveNetworkCheckThread;
        private static bool liveNetworkState = false;
        private static bool isNetworkConnectionAlive = false;
        private static int netConCheckInterval = 1000;

        #endregion

        #region PublicMethods

        /// <summary>
        /// Ensures the single instance of the application.
        /// </summary>
        /// <returns></returns>
        public static bool EnsureSingleInstance() {
            bool returnValue = false;
            String processName = Process.GetCurrentProcess().ProcessName;
            Process[] processByRealName = new Process[0];
            String executableName = String.Empty;
            Process[] processByName = new Process[0];
            int runningProcessCount = 0;
            int currentProcessIndex = -1;
            int activeProcessIndex = -1;
            // A name with a dot is treated as the ".vshost" form, so the part before the first dot
            // gives the plain name; otherwise the ".vshost" name is built by appending the suffix.
            // Either way processByName holds processes with the plain name and processByRealName
            // those with the ".vshost" name.
            if (processName.Contains(".")) {
                executableName = processName.Substring(0, processName.IndexOf("."));
                processByName = Process.GetProcessesByName(executableName);
                processByRealName = Process.GetProcessesByName(processName);
            }
            else {
                executableName = processName;
                processByName = Process.GetProcessesByName(processName);
                processName += ".vshost";
                processByRealName = Process.GetProcessesByName(processName);
            }
            // Counts ".vshost" processes that already have a main window, remembering the first
            // other one as the one to raise, plus the current process if it is among them, and
            // records the current process's index whether or not it has a window yet.
            for (int index = 0; index < processByRealName.Length; index++) {
                if (processByRealName[index].MainWindowHandle != IntPtr.Zero) {//MainWindow has been loaded
                    runningProcessCount++;
                    if (processByRealName[index].Id == Process.GetCurrentProcess().Id) {
                        currentProcessIndex = index;
                    }
                    else if (activeProcessIndex == -1) {
                        activeProcessIndex = index;
                    }
                }
                else if (processByRealName[index].Id == Process.GetCurrentProcess().Id) {//Instance under psuedo loading state
                    runningProcessCount++;
                    currentProcessIndex = index;
                }
            }
            // Example: a plain second launch sees two processes with the plain name and none with
            // the ".vshost" name, so the count is 2 and the other one is raised; a first launch
            // sees only itself, the count is 1 and the method returns true.
            int instanceCount = processByName.Length + runningProcessCount;
            if (instanceCount > 1) { //more than one instance found, show main window of running instance
                // With at least two plain-name processes and a window on one of the first two, the
                // one of those two that is not the current process is raised, and only if it is
                // responding.
                if (processByName.Length > 1) {//Multiple Vshost instance so show Main Window
                    if (processByName[0].MainWindowHandle != IntPtr.Zero || processByName[1].MainWindowHandle != IntPtr.Zero) {
                        int processIndex = (processByName[0].Id == Process.GetCurrentProcess().Id) ? 1 : 0;
                        if (processByName[processIndex].Responding) {
                            ShowAndSetForegroundWindow(processByName[processIndex].MainWindowHandle);
                        }
                    }
                }
                else if (processByName.Length == 1 && runningProcessCount > 0) {
                    if (processByName[0].Id == Process.GetCurrentProcess().Id) {//If Vshost is the running instance then show it
                        if (activeProcessIndex != -1) {
                            ShowAndSetForegroundWindow(processByRealName[activeProcessIndex].MainWindowHandle);
                        }
                    }
                    else {//The acive instance is Vshost instance, so show the active window
                        ShowAndSetForegroundWindow(processByName[0].MainWindowHandle);
                    }
                }
                else if (runningProcessCount > 1) {
                    if (processByRealName[currentProcessIndex].Id == Process.GetCurrentProcess().Id && activeProcessIndex != -1) {
                        ShowAndSetForegroundWindow(processByRealName[activeProcessIndex].MainWindowHandle);
                    }
                    else {
                        ShowAndSetForegroundWindow(processByRealName[currentProcessIndex].MainWindowHandle);
                    }
                }
            }
            else {
                returnValue = true;
            }
            // Returns true only when no other instance was counted. False means the caller's
            // instance is the extra one and another window may have been brought forward.
            return returnValue;
        }

        /// <summary>
        /// Checks for admin privilege.
        /// </summary>
        /// <returns></returns>
        public static bool CheckForAdminPrivilege() {
            // The sense is inverted relative to the method name: the result is true when the
            // current Windows user is not in the Administrators role, meaning elevation is still
            // needed.
            bool requireAdminPrivilege = false;
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            WindowsPrincipal currentPrincipal = new WindowsPrincipal(currentIdentity);
            if (!currentPrincipal.IsInRole(WindowsBuiltInRole.Administrator)) {
                requireAdminPrivilege = true;
            }
            return requireAdminPrivilege;
        }

        /// <summary>
        /// Sets the DPI safe resolution.
        /// </summary>
        /// <param name="element">The element.</param>
        public static void SetDpiSafeResolution(System.Windows.FrameworkElement element) {
            // A Graphics made from a null window handle reads the desktop's DPI.
            using (Graphics graph = Graphics.FromHwnd(IntPtr.Zero)) {
                // Scales down only above 100 DPI, so 96 DPI leaves sizes alone. At 120 DPI a width
                // of 800 becomes 800*96/120 = 640, truncated to a whole number.
                if (graph.DpiX > HUNDRED) {
                    // double.Equals treats NaN as equal to NaN, so auto-sized (NaN) dimensions are
                    // skipped; a plain == test would never match them.
                    if (!element.Width.Equals(System.Double.NaN)) {
                        element.Width = (int)(element.Width * NINETY_SIX / graph.DpiX);
                    }
                    if (!element.Height.Equals(System.Double.NaN)) {
                        element.Height = (int)(element.Height * NINETY_SIX / graph.DpiY);
                    }
                }
            }
        }

        /// <summary>
        /// Prevents the monitor sleep by calling SetThredExecutionState
        /// </summary>
        public static void PreventMonitorSleep() {
            // The continuous flag keeps these requirements in force for this thread until the next
            // call with EsContinuous, so this call pairs with AllowMonitorSleep.
            NativeMethods.SetThreadExecutionState(NativeMethods.ExecutionState.EsContinuous | NativeMethods.ExecutionState.EsDisplayRequired 
                | NativeMethods.ExecutionState.EsSystemRequired | NativeMethods.ExecutionState.EsAwaymodeRequired);
        }

        /// <summary>
        /// Allows the monitor sleep by calling SetThredExecutionState
        /// </summary>
        public static void AllowMonitorSleep() {
            // Passing only EsContinuous clears the display, system and away-mode requirements set
            // earlier.
            NativeMethods.SetThreadExecutionState(NativeMethods.ExecutionState.EsContinuous);
        }

        /// <summary>
        /// Gets the list of COM ports
        /// </summary>
        /// <returns>List of COM ports</returns>
        public static List<string> GetCOMPorts() {
            // Copies the names into a new list in the order GetPortNames returns them; an empty
            // list means no ports were found.
            List<string> comPorts = new List<string>();
            foreach (string portName in SerialPort.GetPortNames()) {
                comPorts.Add(portName);
            }
            return comPorts;
        }

        /// <summary>
        /// Determines whether [is network available].
        /// </summary>
        /// <returns>true if network interface is connected and turn on; otherwise false.</returns>
        public static bool IsNetworkAvailable() {
            bool isNetworkAvailable = false;
            // Reports whether any network interface is up, not whether a particular host can be
            // reached.
            if (NetworkInterface.GetIsNetworkAvailable()) {
                isNetworkAvailable = true;
            }
            return isNetworkAvailable;
        }

        /// <summary>
        /// Beginning the check network connection alive. This method will initiate a thread which will  
        /// check the network connection state at specified interval and keep liveNetworkState active.
        /// </summary>
        /// <param name="sleepInterval">time interval after which the network connection must be checked again.</param>
        public static void BeginCheckNetworkConnectionAlive(int sleepInterval) {
            // A new thread starts when none exists yet, the stored one was never started, or polling
            // was ended; the interval is taken only on that start.
            if (liveNetworkCheckThread == null || !isNetworkConnectionAlive || (liveNetworkCheckThread.ThreadState & System.Threading.ThreadState.Unstarted) == System.Threading.ThreadState.Unstarted) {
                netConCheckInterval = sleepInterval;
                ThreadStart threadStart = new ThreadStart(CheckIsNetworkConnectionAlive);
                liveNetworkCheckThread = new Thread(threadStart);
                liveNetworkCheckThread.IsBackground = true;
                // The loop flag is set before Start so the thread's first check of it sees true.
                isNetworkConnectionAlive = true;
                liveNetworkCheckThread.Start();
            }
        }

        /// <summary>
        /// Ending the network check function liveliness check functionality by closing the poliing thread
        /// created by BeginCheckNetworkConnectionAlive method.
        /// </summary>
        public static void EndCheckNetworkConnectionAlive() {
            // Does not wait for the thread. The thread leaves its loop after its current sleep, so
            // up to one interval later.
            isNetworkConnectionAlive = false;
        }

        /// <summary>
        /// Gets the network state.
        /// </summary>
        /// <value>The network state.</value>
        public static bool LiveNetworkState {
            // Returns the value last written by the polling thread, which stays false until
            // polling has started.
            get {
                return liveNetworkState;
            }
            // A value set here is overwritten by the polling thread on its next pass.
            set {
                liveNetworkState = value;
            }
        }
        #endregion

        #region PrivateMethods

        /// <summary>
        /// Shows and set foreground window.
        /// </summary>
        /// <param name="mainWindowHandle">The main window handle.</param>
        private static void ShowAndSetForegroundWindow(IntPtr mainWindowHandle) {
            // The window is shown first so that bringing it forward has a visible effect; the
            // results of both calls are ignored.
            NativeMethods.ShowWindow(mainWindowHandle, SW_SHOW);
            NativeMethods.SetForegroundWindow(mainWindowHandle);
        }

        /// <summary>
        /// Checks is network connection alive by polling the interface at specific poll interval stored in netConCheckInterval  
        /// and determining the availbility of active connection
        /// </summary>
        private static void CheckIsNetworkConnectionAlive() {
            // Each pass copies GetIsNetworkAvailable into liveNetworkState, then sleeps
            // netConCheckInterval milliseconds. A thread that a later Begin has replaced leaves.
            while (isNetworkConnectionAlive && liveNetworkCheckThread == Thread.CurrentThread) {
                if (!NetworkInterface.GetIsNetworkAvailable()) {
                    liveNetworkState = false;
                }
                else {
                    liveNetworkState = true;
                }
                Thread.Sleep(netConCheckInterval);
            }
        }
        #endregion
    }
}
