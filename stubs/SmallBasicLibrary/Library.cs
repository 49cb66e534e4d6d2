// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no
// registry serves: the small classes that Teleporter calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
    public static class Math
    {
        public static Primitive Remainder(Primitive dividend, Primitive divisor) { return dividend.Number % divisor.Number; }
        public static Primitive Round(Primitive number) { return System.Math.Round(number.Number); }
        public static Primitive Floor(Primitive number) { return System.Math.Floor(number.Number); }
    }

    public static class Clock
    {
        private static readonly Stopwatch watch = Stopwatch.StartNew();

        // Milliseconds from a fixed start: the first time the clock is read.
        public static Primitive ElapsedMilliseconds { get { return (decimal)watch.ElapsedMilliseconds; } }
    }

    public static class Desktop
    {
        public static Primitive Width { get { return Screen.PrimaryScreen.Bounds.Width; } }
        public static Primitive Height { get { return Screen.PrimaryScreen.Bounds.Height; } }
    }

    public static class ImageList
    {
        internal static readonly Dictionary<string, Image> Images = new Dictionary<string, Image>();

        // Loads the image file and gives the name that Shapes.AddImage takes.
        public static Primitive LoadImage(Primitive fileNameOrUrl)
        {
            string name = "ImageList" + (Images.Count + 1);
            Images[name] = Image.FromFile(fileNameOrUrl.ToString());
            return name;
        }
    }

    public static class Program
    {
        // The running program's folder.
        public static Primitive Directory { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }

        public static void Delay(Primitive milliSeconds) { Thread.Sleep((int)milliSeconds.Number); }

        public static void End() { Environment.Exit(0); }
    }

    public static class Mouse
    {
        public static Primitive IsLeftButtonDown { get { return (Control.MouseButtons & MouseButtons.Left) != 0; } }
        public static Primitive IsRightButtonDown { get { return (Control.MouseButtons & MouseButtons.Right) != 0; } }
    }
}
