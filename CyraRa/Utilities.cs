/*
 * Collects static helpers. WindowHelpers finds a process's main window, either to bring it forward
 * or to pick the monitor it is on, and converts rectangles by the main window's DPI scale.
 * HsvColorUtility lightens or darkens colours by scaling their HSV value. The DPI helpers need
 * Application.Current to have a shown MainWindow, because the scale is read from that window's
 * presentation source.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Res = CyraRa.Properties.Resources;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Drawing;

namespace CyraRa
{
    public static class WindowHelpers
    {
        public static Rect GetPrimaryScreenCoordinates()
        {
            // WPF already gives the work area in device-independent units, so it is not scaled
            // again.
            return SystemParameters.WorkArea;
        }

        public static void ActivateWindowForProcess(int processId)
        {
            // Foreground rights are granted first, so the process can still take focus later even
            // when no window is found here.
            NativeMethods.AllowSetForegroundWindow(processId);
            var moveTo = getHandleForProcess(processId);

            if (moveTo == IntPtr.Zero) return;

            NativeMethods.SetForegroundWindow(moveTo);
        }

        public static Rect GetScreenFromProcess(int processId)
        {
            var screen = System.Windows.Forms.Screen.FromHandle(getHandleForParent(processId));
            // Falls back to the primary work area when the screen lookup yields nothing usable,
            // such as an empty working area.
            if (screen == null || screen.WorkingArea.Width == 0 || screen.WorkingArea.Height == 0) return System.Windows.SystemParameters.WorkArea;

            return formsRectToScreenCoordinates(screen.WorkingArea);
        }

        private static IntPtr getHandleForProcess(int processId)
        {
            // Zero is treated as no process, so no lookup is attempted.
            if (processId == 0) return IntPtr.Zero;

            Process proc = null;
            try
            {
                proc = System.Diagnostics.Process.GetProcessById(processId);
                // Refresh discards cached process data, so MainWindowHandle is read fresh.
                proc.Refresh();
            }
            catch
            {
            }
            // If GetProcessById throws, proc stays null and the result is a zero handle.
            if (proc == null) return IntPtr.Zero;
            return proc.MainWindowHandle;
        }

        private static IntPtr getHandleForParent(int processId)
        {
            var handle = getHandleForProcess(processId);
            if (handle == IntPtr.Zero)
            {
                // When the process has no main window, only its direct parent is tried, and the
                // search goes no higher.
                var newProcId = NativeMethods.GetParentProcessId(processId);
                if (newProcId != 0)
                {
                    return getHandleForProcess(newProcId);
                }
            }

            return handle;
        }

        private static Rect formsRectToScreenCoordinates(System.Drawing.Rectangle value)
        {
            // Divides by the scale, so at 1.25 a pixel X of 1920 maps to 1536.
            var conv = getSystemDpi();

            var ratioRect = new Rect();
            ratioRect.X = value.X / conv;
            ratioRect.Y = value.Y / conv;
            ratioRect.Width = value.Width / conv;
            ratioRect.Height = value.Height / conv;
            return ratioRect;
        }

        private static double getSystemDpi()
        {
            var src = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
            // M11 is the horizontal device scale, for example 1.5 at 144 DPI, and callers use it
            // for both axes.
            return src.CompositionTarget.TransformToDevice.M11;
        }
    }

    public static class HsvColorUtility 
    {
        public static System.Windows.Media.Color Lighten(System.Windows.Media.Color color, double percentage)
        {
            var hsv = ToHsv(color);
            // Only the value changes, and it is capped at 1 so FromHsv's byte conversion stays
            // within 255. For example, a percentage of 0.2 turns a value of 0.5 into 0.6.
            return FromHsv(hsv.Item1, hsv.Item2, Math.Min(1.0, hsv.Item3 * (1 + percentage)));
        }

        public static System.Windows.Media.Color Darken(System.Windows.Media.Color color, double percentage)
        {
            var hsv = ToHsv(color);
            // A percentage above 1 would make the value negative, so it is floored at 0.
            return FromHsv(hsv.Item1, hsv.Item2, Math.Max(0.0, hsv.Item3 * (1 - percentage)));
        }

        /// <summary>
        /// http://www.codeproject.com/Articles/20069/Using-the-HSV-colorspace-for-animation
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Tuple<double, double, double> ToHsv(System.Windows.Media.Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            var sysColor = System.Drawing.Color.FromArgb(color.R, color.G, color.B);

            // Hue comes from System.Drawing in degrees from 0 to 360, and saturation and value
            // come from the max and min channels. For example, RGB (200,100,50) gives hue 20,
            // saturation 0.75 and value about 0.784.
            double hue = sysColor.GetHue();
            double saturation = (max == 0) ? 0 : 1d - (1d * min / max);
            double value = max / 255d;

            return new Tuple<double, double, double>(hue, saturation, value);
        }

        public static System.Windows.Media.Color FromHsv(double hue, double saturation, double value)
        {
            // hi picks the 60-degree sector and f the position inside it, and the modulo wraps a
            // hue of 360 back to sector 0.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            value = value * 255;
            // Convert.ToByte rounds and throws outside 0 to 255, so both value and saturation must
            // lie between 0 and 1.
            byte v = Convert.ToByte(value);
            byte p = Convert.ToByte(value * (1 - saturation));
            byte q = Convert.ToByte(value * (1 - f * saturation));
            byte t = Convert.ToByte(value * (1 - (1 - f) * saturation));

            // Continuing the example, hue 20 at value 200 gives sector 0 with f about 0.333, so v
            // is 200, t is 100 and p is 50, which returns (200,100,50) again.
            if (hi == 0)
                return System.Windows.Media.Color.FromRgb(v, t, p);
            else if (hi == 1)
                return System.Windows.Media.Color.FromRgb(q, v, p);
            else if (hi == 2)
                return System.Windows.Media.Color.FromRgb(p, v, t);
            else if (hi == 3)
                return System.Windows.Media.Color.FromRgb(p, q, v);
            else if (hi == 4)
                return System.Windows.Media.Color.FromRgb(t, p, v);
            else
                return System.Windows.Media.Color.FromRgb(v, p, q);
        }
    }
}
