/*
 * Declares the user32 and kernel32 functions the helpers call to show and foreground a window and
 * to set the thread's execution state, together with the flag values for the latter.
 */
using System;
using System.Runtime.InteropServices;

namespace TordeLio.CommonMiddleware.CommonUtility.Net {
    
    internal static class NativeMethods {
        /// <summary>
        /// Shows the window.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="nCmdShow">The n CMD show.</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Sets the foreground window.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Keeps the sytem awake de spite of everything.
        /// </summary>
        /// <param name="esFlags">The es flags.</param>
        /// <returns></returns>
        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        /// <summary>
        /// Flags combine with |, and EsContinuous keeps the others in force until the next call.
        /// SetThreadExecutionState returns the previous state, or zero on failure.
        /// </summary>
        [Flags]
        public enum ExecutionState : uint {
            EsAwaymodeRequired = 0x00000040,
            /// <summary>
            /// 0x80000000 needs the uint base type because it does not fit in a signed int.
            /// </summary>
            EsContinuous = 0x80000000,
            EsDisplayRequired = 0x00000002,
            EsSystemRequired = 0x00000001
        }
    }
}
