/*
 * Keeps application settings as key/value pairs in an XML-backed Configuration held in a static
 * field, and uses them to remember window geometry. The static constructor picks the settings
 * file. Load and Save pass through to that configuration, and GetValue, SetValue and RemoveKey
 * check keys before reaching its indexer. The window-state methods store Left, Top, Width, Height
 * and State under keys prefixed with the window or form class name, so a Save*WindowState call and
 * a later matching Load*WindowState restore the same window type. The WPF loader checks the saved
 * rectangle against the monitor's working area and recentres the window when it does not fit.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Jalbebex.Ttg.Engine.Diagnostics;
using Form = System.Windows.Forms.Form;
using Window = System.Windows.Window;

namespace Jalbebex.Ttg.Engine.Core
{
    public static class AppConfig
    {
        private const int MonitorDefaulttonearest = 2;
        /// <summary>
        /// Assigned once in the static constructor, and every accessor below goes through it. An
        /// exception while building it surfaces as a TypeInitializationException on any later use
        /// of AppConfig.
        /// </summary>
        private static readonly Configuration Configuration;
      

        [DllImport("user32", EntryPoint = "GetMonitorInfo")]
        private static extern bool GetMonitorInfo(IntPtr monitorHandle, MonitorInfo monitorInfo);

        [DllImport("User32", EntryPoint = "MonitorFromWindow")]
        private static extern IntPtr MonitorFromWindow(IntPtr windowHandle, int flags);

        /// <summary>
        /// When AppConfig.xml is absent from the dynamic data folder, it is seeded by copying the
        /// file from the static data folder before the XML configuration is built over that path.
        /// </summary>
        static AppConfig()
        {
            var path = Path.Combine(IO.Folder.DynamicData, "AppConfig.xml");

            if (!File.Exists(path))
            {
               
                File.Copy(Path.Combine(IO.Folder.StaticDataObsolete, "AppConfig.xml"), path);
            }

            Configuration = new XmlConfiguration(path);
        }

        public static void Load()
        {
            Configuration.Load();
        }

        public static void Save()
        {
            Configuration.Save();
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">key</exception>
        /// <exception cref="System.ArgumentException">Key cannot be only white space.;key</exception>
        public static object GetValue([NotNull] string key)
        {
            Release.Validate<ArgumentNullException>(key != null);
            Release.Validate<ArgumentException>(!string.IsNullOrWhiteSpace(key));

            // Returns null for any key that was never set or was removed, because the
            // Configuration indexer turns a failed lookup into null. Callers cast the result to a
            // nullable type for that reason.
            return Configuration?[key];
        }

        /// <summary>
        /// Sets the value with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ArgumentException">Key cannot be only white space.;key</exception>
        public static void SetValue([NotNull] string key, [NotNull] object value)
        {
            Release.Validate<ArgumentNullException>(key != null);
            Release.Validate<ArgumentException>(!string.IsNullOrWhiteSpace(key));
            // Null values are rejected here and again by the indexer, so a missing key is the only
            // way a setting reads back as null.
            Release.Validate<ArgumentNullException>(value != null);

            Configuration[key] = value;
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="System.ArgumentNullException">key</exception>
        /// <exception cref="System.ArgumentException">Key cannot be only white space;key</exception>
        public static void RemoveKey([NotNull] string key)
        {
            Release.Validate<ArgumentNullException>(key != null);
            Release.Validate<ArgumentException>(!string.IsNullOrWhiteSpace(key));

            Configuration.RemoveKey(key);
        }

        public static void LoadWindowState(Window window)
        {
            if (window == null)
            {
                return;
            }

            var prefix = window.GetType().Name;
            // Each saved value must be a boxed double, and State a boxed WindowState, or the
            // unboxing cast throws InvalidCastException. A missing key simply gives null.
            var left = (double?)GetValue(prefix + ".Left");
            var top = (double?)GetValue(prefix + ".Top");
            var width = (double?)GetValue(prefix + ".Width");
            var height = (double?)GetValue(prefix + ".Height");
            // The window's handle locates its monitor. Only the size of that monitor's working
            // area, not its position, later bounds the saved rectangle.
            var monitorHandle = MonitorFromWindow(new WindowInteropHelper(window).Handle, MonitorDefaulttonearest);
            int desktopWidth;
            int desktopHeight;

            // If no monitor handle comes back, the primary screen's working area supplies the size
            // instead.
            if (monitorHandle != IntPtr.Zero)
            {
                var monitorInfo = new MonitorInfo();
                GetMonitorInfo(monitorHandle, monitorInfo);
                var workingArea = monitorInfo.Work;
                desktopWidth = Math.Abs(workingArea.Right - workingArea.Left);
                desktopHeight = Math.Abs(workingArea.Bottom - workingArea.Top);
            }
            else
            {
                desktopWidth = Screen.PrimaryScreen.WorkingArea.Width;
                desktopHeight = Screen.PrimaryScreen.WorkingArea.Height;
            }

            // A comparison with a null side is false, so a missing value never triggers this reset
            // and is caught by the check below instead. Example: with a working area 1920 wide,
            // Left 1000 and Width 1000 sum to 2000, which is more than 1920, so both are dropped.
            if (left > desktopWidth || width > desktopWidth || (left + width) > desktopWidth)
            {
                left = null;
                width = null;
            }

            if (top > desktopHeight || height > desktopHeight || (top + height) > desktopHeight)
            {
                top = null;
                height = null;
            }

            // Any missing coordinate discards all four and computes a centred default that keeps
            // the desktop's aspect ratio. Example: for 1920x1080, height is 1080*3/4 = 810, width
            // is 1.777…*810 = 1440, left is (1920-1440)/2 = 240 and top is (1080-810)/2 = 135. An
            // area 900 or less high is used at full height, so the window fills it from 0,0.
            if (left == null || top == null || width == null || height == null)
            {
                if (desktopHeight <= 900)
                {
                    height = desktopHeight;
                }
                else
                {
                    height = desktopHeight * 3 / 4;
                }

                var aspect = (double)desktopWidth / desktopHeight;
                width = aspect * height;
                left = (desktopWidth - width) / 2.0;
                top = (desktopHeight - height) / 2.0;
            }

            window.Left = left.Value;
            window.Top = top.Value;
            window.Width = width.Value;
            window.Height = height.Value;
            var state = (WindowState?)GetValue(prefix + ".State");
            // A missing State key leaves the window Normal.
            window.WindowState = state.HasValue ? state.Value : WindowState.Normal;
        }

        public static void LoadWindowState(Form form)
        {
            if (form == null)
            {
                return;
            }

            var prefix = form.GetType().Name;
            var left = (int?)GetValue(prefix + ".Left");
            var top = (int?)GetValue(prefix + ".Top");
            var width = (int?)GetValue(prefix + ".Width");
            var height = (int?)GetValue(prefix + ".Height");
            var windowState = (FormWindowState?)GetValue(prefix + ".State");

            // Unlike the WPF overload, saved values are applied without any screen check. All five
            // keys must be present, as boxed ints and a FormWindowState, or none of them are used.
            if (left.HasValue && top.HasValue && width.HasValue && height.HasValue && windowState.HasValue)
            {
                form.Left = left.Value;
                form.Top = top.Value;
                form.Width = width.Value;
                form.Height = height.Value;
                form.WindowState = windowState.Value;
            }
            else
            {
                // Fallback bounds of 1024x600 are centred, but the form is shown maximized, so
                // these bounds only show once it leaves that state.
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Width = 1024;
                form.Height = 600;
                form.WindowState = FormWindowState.Maximized;
            }
        }

        public static void SaveWindowState(Window window)
        {
            if (window == null)
            {
                return;
            }

            // Minimized geometry is never written, so the previous values stay in the
            // configuration and the window reopens at its last non-minimized placement.
            if (window.WindowState != WindowState.Minimized)
            {
                // Height is capped at the primary screen's working-area height even when the
                // window is on another monitor. Position and width are saved as they are.
                var height1 = Screen.PrimaryScreen.WorkingArea.Height;
                var prefix = window.GetType().Name;
                var height2 = window.Height;

                if (height2 > height1)
                {
                    height2 = height1;
                }

                SetValue(prefix + ".Left", window.Left);
                SetValue(prefix + ".Top", window.Top);
                SetValue(prefix + ".Width", window.Width);
                SetValue(prefix + ".Height", height2);
                // Stored as a WindowState value to match the WindowState? cast in LoadWindowState.
                SetValue(prefix + ".State", window.WindowState);
            }
        }

        public static void SaveWindowState(Form form)
        {
            if (form == null)
            {
                return;
            }

            // As in the WPF overload, a minimized form keeps its earlier values, but no size is
            // capped here.
            if (form.WindowState != FormWindowState.Minimized)
            {
                var prefix = form.GetType().Name;
                SetValue(prefix + ".Left", form.Left);
                SetValue(prefix + ".Top", form.Top);
                SetValue(prefix + ".Width", form.Width);
                SetValue(prefix + ".Height", form.Height);
                SetValue(prefix + ".State", form.WindowState);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MonitorInfo
        {
            /// <summary>
            /// Set from the marshalled size of this class before any call, because the native
            /// function reads this field to know how large a structure it was given.
            /// </summary>
            public int Size = Marshal.SizeOf(typeof (MonitorInfo));
            public UI.Win32Rect Monitor;
            public UI.Win32Rect Work;
            public int dwFlags;

            public MonitorInfo()
            {
            }
        }

        /// <summary>
        /// Pair of 32-bit coordinates used for every field of MinMaxInfo.
        /// </summary>
        public struct Win32Point
        {
            public int X;
            public int Y;

            public Win32Point(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        public struct MinMaxInfo
        {
            public Win32Point Reserved;
            public Win32Point MaxSize;
            public Win32Point MaxPosition;
            public Win32Point MinTrackSize;
            public Win32Point MaxTrackSize;
        }
    }
}
