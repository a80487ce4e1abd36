/*
 * Calls each job of the library once and prints what came back. Arguments, all optional: the
 * XPath that GenerateNodeFromXPath builds, and how many seconds to watch for USB devices.
 */
using System;
using System.IO;
using System.Threading;
using TordeLio.CommonMiddleware.CommonUtility.Net;

namespace Example {
    /// <summary>
    /// Runs the library's calls one after another in a single Main and prints each result, so one
    /// run shows every job's output in order.
    /// </summary>
    public class Program {
        #region Sample

        /// <summary>
        /// A small class for the CustomXmlSerializer round trip.
        /// </summary>
        public class Sample {
            /// <summary>
            /// Public fields that get written to the file and read back in the round trip below.
            /// </summary>
            public string Name;
            public int Count;
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Returns 1 if another copy holds the single instance and 0 otherwise. A second argument
        /// that is not a number makes int.Parse throw before the USB watch begins.
        /// </summary>
        public static int Main(string[] args) {
            // A second copy stops here, before it touches the network poll, the settings file or
            // the USB watch.
            if (!ApplicationHelper.EnsureSingleInstance()) {
                Console.WriteLine("EnsureSingleInstance: false, another copy is running; exiting.");
                return 1;
            }
            Console.WriteLine("EnsureSingleInstance: true");
            Console.WriteLine("CheckForAdminPrivilege: " + ApplicationHelper.CheckForAdminPrivilege());
            Console.WriteLine("GetCOMPorts: " + string.Join(", ", ApplicationHelper.GetCOMPorts()));
            Console.WriteLine("IsNetworkAvailable: " + ApplicationHelper.IsNetworkAvailable());

            ApplicationHelper.BeginCheckNetworkConnectionAlive(100);
            // The half-second sleep gives the poll started with 100 several passes to write
            // LiveNetworkState before the value is read and polling is ended.
            Thread.Sleep(500);
            Console.WriteLine("LiveNetworkState: " + ApplicationHelper.LiveNetworkState);
            ApplicationHelper.EndCheckNetworkConnectionAlive();

            // Allowing sleep right after preventing it puts the execution state back before the
            // run goes on.
            ApplicationHelper.PreventMonitorSleep();
            ApplicationHelper.AllowMonitorSleep();
            Console.WriteLine("PreventMonitorSleep, AllowMonitorSleep: done");

            // The tests expect 20 here, as 30 lies a fifth of the way from 20 to 70, and 32 on the
            // next line, which is 20 plus a quarter of 50.
            Console.WriteLine("CalculatePercentageValue(30, 20, 70): " + MathHelpers.CalculatePercentageValue(30, 20, 70));
            Console.WriteLine("CalculateValueFromPercentage(25, 20, 70): " + MathHelpers.CalculateValueFromPercentage(25, 20, 70));
            Console.WriteLine("CalculatePercentageValue(42.37): " + MathHelpers.CalculatePercentageValue(42.37));
            Console.WriteLine("1.234567.Round(): " + 1.234567.Round());

            // A fixed name in the temp folder, so each run overwrites the same file and leaves it
            // there.
            string samplePath = Path.Combine(Path.GetTempPath(), "Example.Sample.xml");
            CustomXmlSerializer.Serialize(new Sample { Name = "pump", Count = 7 }, samplePath);
            var sample = (Sample)new CustomXmlSerializer(typeof(Sample)).Deserialize(samplePath);
            Console.WriteLine("CustomXmlSerializer: Name=" + sample.Name + " Count=" + sample.Count);

            var xmlHelper = new XMLHelper();
            // If Settings.xml is not found, XDoc stays null; then ReadFromConfig gives an empty
            // string and UpdateConfig gives false, and no exception is thrown.
            xmlHelper.LoadXmlFileInAppPath("Settings.xml");
            Console.WriteLine("ReadFromConfig(Port): " + xmlHelper.ReadFromConfig("Port"));
            // The update is also saved to the settings file, so every run leaves Port set to COM3.
            Console.WriteLine("UpdateConfig(Port, COM3): " + xmlHelper.UpdateConfig("Port", "COM3"));
            Console.WriteLine("ReadFromConfig(Port): " + xmlHelper.ReadFromConfig("Port"));
            string xpath = args.Length > 0 ? args[0] : "Settings/Serial/Port";
            // GenerateNodeFromXPath returns the deepest element of a new document, so
            // OwnerDocument prints the whole chain; the default path gives <Settings><Serial><Port
            // /></Serial></Settings>.
            Console.WriteLine("GenerateNodeFromXPath(" + xpath + "): " + xmlHelper.GenerateNodeFromXPath(xpath).OwnerDocument.OuterXml);

            int seconds = args.Length > 1 ? int.Parse(args[1]) : 10;
            var wmiHelper = new WMIHelper();
            // The handlers run on the watcher's own polling thread, so these lines can print while
            // Main sleeps.
            wmiHelper.AddUSBHandler((sender, e) => Console.WriteLine("USB device added"));
            wmiHelper.RemoveUSBHandler((sender, e) => Console.WriteLine("USB device removed"));
            Console.WriteLine("Watching USB devices for " + seconds + " seconds");
            Thread.Sleep(seconds * 1000);
            // After detaching, no further USB lines are printed.
            wmiHelper.DetachUSBHandler();
            Console.WriteLine("DetachUSBHandler: done");
            return 0;
        }

        #endregion
    }
}
