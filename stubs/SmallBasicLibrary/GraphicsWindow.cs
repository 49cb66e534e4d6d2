// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no
// registry serves: its graphics window, on Windows Forms instead of WPF.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
    public delegate void SmallBasicCallback();

    // The one window. It lives on a UI thread of its own, so that the program's loop and its
    // key handlers both run; calls from other threads go to it through Invoke.
    public static class GraphicsWindow
    {
        private static Form form;
        private static Bitmap drawing;
        private static readonly Font font = new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Pixel);
        private static Primitive backgroundColor = "White";

        public static event SmallBasicCallback KeyDown;
        public static event SmallBasicCallback KeyUp;
        public static event SmallBasicCallback MouseDown;
        public static event SmallBasicCallback MouseUp;

        static GraphicsWindow()
        {
            // The thread builds the window in a local: this class's fields wait for its type initializer.
            var ready = new ManualResetEvent(false);
            Form window = null;
            var thread = new Thread(() =>
            {
                window = new Canvas { StartPosition = FormStartPosition.Manual };
                window.KeyDown += (sender, e) => Raise(KeyDown, e.KeyCode);
                window.KeyUp += (sender, e) => Raise(KeyUp, e.KeyCode);
                window.MouseDown += (sender, e) => Raise(MouseDown, null);
                window.MouseUp += (sender, e) => Raise(MouseUp, null);
                window.Paint += (sender, e) =>
                {
                    e.Graphics.Clear(ColorOf(backgroundColor));
                    e.Graphics.DrawImageUnscaled(drawing, 0, 0);
                    Shapes.Draw(e.Graphics);
                };
                // Closing the window ends the program, as in Small Basic.
                window.FormClosed += (sender, e) => Environment.Exit(0);
                IntPtr handle = window.Handle; // the window exists, still hidden, so Invoke reaches this thread
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            form = window;
            drawing = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
        }

        private sealed class Canvas : Form
        {
            public Canvas() { DoubleBuffered = true; }
        }

        private static void Raise(SmallBasicCallback handler, Keys? key)
        {
            if (key.HasValue)
            {
                LastKey = key.Value.ToString();
            }
            if (handler != null)
            {
                handler();
            }
        }

        // The name of the key of the latest key event, down or up ("Up", "Space", "Q").
        public static Primitive LastKey { get; private set; }

        internal static void Run(Action action)
        {
            Action change = () =>
            {
                action();
                form.Invalidate();
            };
            if (form.InvokeRequired)
            {
                form.Invoke(change);
            }
            else
            {
                change();
            }
        }

        internal static Color ColorOf(Primitive name)
        {
            string text = name.ToString();
            return text.StartsWith("#") ? ColorTranslator.FromHtml(text) : Color.FromName(text);
        }

        public static Primitive Title { set { Run(() => form.Text = value.ToString()); } }
        public static Primitive Width { set { Run(() => form.ClientSize = new Size((int)value.Number, form.ClientSize.Height)); } }
        public static Primitive Height { set { Run(() => form.ClientSize = new Size(form.ClientSize.Width, (int)value.Number)); } }
        public static Primitive Top { set { Run(() => form.Top = (int)value.Number); } }
        public static Primitive Left { set { Run(() => form.Left = (int)value.Number); } }

        public static Primitive CanResize
        {
            set
            {
                Run(() =>
                {
                    form.FormBorderStyle = Primitive.ConvertToBoolean(value) ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                    form.MaximizeBox = Primitive.ConvertToBoolean(value);
                });
            }
        }

        public static Primitive BackgroundColor
        {
            get { return backgroundColor; }
            set { Run(() => backgroundColor = value); }
        }

        public static Primitive BrushColor { get; set; } = "SlateBlue";

        // The width of the outline of shapes added from now on.
        public static Primitive PenWidth { internal get; set; } = 2;

        public static Primitive GetColorFromRGB(Primitive red, Primitive green, Primitive blue)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)red.Number, (int)green.Number, (int)blue.Number);
        }

        public static void FillRectangle(Primitive x, Primitive y, Primitive width, Primitive height)
        {
            Draw((graphics, brush) => graphics.FillRectangle(brush, (float)x.Number, (float)y.Number, (float)width.Number, (float)height.Number));
        }

        public static void FillEllipse(Primitive x, Primitive y, Primitive width, Primitive height)
        {
            Draw((graphics, brush) => graphics.FillEllipse(brush, (float)x.Number, (float)y.Number, (float)width.Number, (float)height.Number));
        }

        public static void DrawText(Primitive x, Primitive y, Primitive text)
        {
            Draw((graphics, brush) => graphics.DrawString(text.ToString(), font, brush, (float)x.Number, (float)y.Number));
        }

        // Paints onto the window's drawing, under the shapes, in the current brush colour.
        private static void Draw(Action<Graphics, Brush> paint)
        {
            Color color = ColorOf(BrushColor);
            Run(() =>
            {
                using (var graphics = Graphics.FromImage(drawing))
                using (var brush = new SolidBrush(color))
                {
                    paint(graphics, brush);
                }
            });
        }

        public static void Show() { Run(form.Show); }
        public static void Hide() { Run(form.Hide); }
    }
}
