/*
 * Tests of the process-wide helpers, run in the test host itself: single instance, the inverted
 * administrator check, serial ports, network state and its polling thread, and the execution state
 * through the kernel32 stand-in.
 */
using System;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace TordeLio.CommonMiddleware.CommonUtility.Net.Tests {
    public class ApplicationHelperTests {
        #region NativeMethods

        [DllImport("kernel32")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        #endregion

        #region Tests

        /// <summary>
        /// The test host is named testhost.net48, so this also takes the branch for names with a dot.
        /// </summary>
        [Fact]
        public void EnsureSingleInstanceIsTrueForTheOnlyCopy() {
            Assert.True(ApplicationHelper.EnsureSingleInstance());
        }

        [Fact]
        public void CheckForAdminPrivilegeIsTrueOnlyForNonAdministrators() {
            Assert.Equal(Environment.UserName != "root", ApplicationHelper.CheckForAdminPrivilege());
        }

        [Fact]
        public void GetCOMPortsListsTheSerialPorts() {
            Assert.Equal(SerialPort.GetPortNames(), ApplicationHelper.GetCOMPorts());
        }

        [Fact]
        public void IsNetworkAvailableReportsTheInterfaces() {
            Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), ApplicationHelper.IsNetworkAvailable());
        }

        [Fact]
        public void NetworkPollingWritesLiveNetworkState() {
            bool available = NetworkInterface.GetIsNetworkAvailable();
            ApplicationHelper.LiveNetworkState = !available;
            ApplicationHelper.BeginCheckNetworkConnectionAlive(50);
            Thread.Sleep(500);
            ApplicationHelper.EndCheckNetworkConnectionAlive();
            Assert.Equal(available, ApplicationHelper.LiveNetworkState);
            // Polling begins again after it was ended, and on a background thread that lets the process exit.
            ApplicationHelper.LiveNetworkState = !available;
            ApplicationHelper.BeginCheckNetworkConnectionAlive(50);
            var thread = (Thread)typeof(ApplicationHelper).GetField("liveNetworkCheckThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(thread.IsBackground);
            Thread.Sleep(500);
            ApplicationHelper.EndCheckNetworkConnectionAlive();
            Assert.Equal(available, ApplicationHelper.LiveNetworkState);
        }

        [Fact]
        public void MonitorSleepSetsTheThreadExecutionState() {
            ApplicationHelper.PreventMonitorSleep();
            Assert.Equal(0x80000043u, SetThreadExecutionState(0x80000000u));
            ApplicationHelper.AllowMonitorSleep();
            Assert.Equal(0x80000000u, SetThreadExecutionState(0x80000000u));
        }

        #endregion
    }
}
