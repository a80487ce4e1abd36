/*
 * Test of WMIHelper's USB handlers through the System.Management stand-in, which watches the
 * directory named by USB_DEVICES_DIR.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace TordeLio.CommonMiddleware.CommonUtility.Net.Tests {
    public class WMIHelperTests {
        #region Tests

        [Fact]
        public void USBHandlersCallBackUntilDetached() {
            // A new directory under a fresh GUID starts empty, so no earlier run or parallel test
            // adds or removes entries in it.
            string devices = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(devices);
            Environment.SetEnvironmentVariable("USB_DEVICES_DIR", devices);
            // The counters are changed with Interlocked because the handlers run on the watchers'
            // polling threads.
            int added = 0;
            int removed = 0;
            var helper = new WMIHelper();
            helper.AddUSBHandler((sender, e) => Interlocked.Increment(ref added));
            helper.RemoveUSBHandler((sender, e) => Interlocked.Increment(ref removed));

            // The entry is created after the handlers are attached, so it counts as an arrival;
            // entries that are already there when a watcher starts raise nothing.
            Directory.CreateDirectory(Path.Combine(devices, "1-1"));
            Assert.True(WaitFor(() => added == 1));
            Directory.Delete(Path.Combine(devices, "1-1"));
            Assert.True(WaitFor(() => removed == 1));

            helper.DetachUSBHandler();
            Directory.CreateDirectory(Path.Combine(devices, "1-2"));
            // This sleep covers several polls after detaching, so if "1-2" had raised an event,
            // added would be 2.
            Thread.Sleep(2500);
            Directory.Delete(devices, true);
            Assert.Equal(1, added);
            Assert.Equal(1, removed);
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Checks the condition every 50 ms for up to 5 seconds. It returns a final check, so a
        /// condition that becomes true right at the deadline still passes.
        /// </summary>
        private static bool WaitFor(Func<bool> condition) {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(5)) {
                Thread.Sleep(50);
            }
            return condition();
        }

        #endregion
    }
}
