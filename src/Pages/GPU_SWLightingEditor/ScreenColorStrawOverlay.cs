/*
 * Lets the user pick a colour from anywhere on the desktop. ScreenColorStraw polls the cursor
 * position and the left mouse button every 30 ms on a dispatcher timer. It reads the pixel under
 * the cursor through GDI and reports it through two events: a preview whenever the cursor has
 * moved, and the pick when the button goes from up to down. ScreenColorStrawOverlay is a nearly
 * transparent top-most window over the whole virtual screen, holding a swatch that
 * UpdatePreviewColor repaints. Nothing here links the two, so a caller subscribes to the events,
 * shows the overlay, calls Start, and closes the overlay once ColorPicked fires.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace VelocityX.Pages.GPU_SWLightingEditor
{
    /// <summary>
    /// Samples the screen pixel under the mouse while started: every move raises
    /// ColorPreviewChanged, and a left click raises ColorPicked and stops sampling.
    /// </summary>
    public static class ScreenColorStraw
    {
        public static event Action<Color> ColorPreviewChanged;
        public static event Action<Color> ColorPicked;

        private static readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };
        private static POINT _last;
        private static bool _wasDown = true;

        static ScreenColorStraw()
        {
            _timer.Tick += (s, e) => Sample();
        }

        public static void Start()
        {
            _wasDown = true; // the click that started the pick is not the pick
            _timer.Start();
        }

        public static void Stop() => _timer.Stop();

        private static void Sample()
        {
            GetCursorPos(out POINT p);
            // 0x01 is the virtual-key code of the left mouse button. The high bit, 0x8000, of
            // GetAsyncKeyState is set while that button is down.
            bool down = (GetAsyncKeyState(0x01) & 0x8000) != 0;
            // Fires only when the cursor moved since the last tick. A still cursor raises no
            // preview, even if the screen under it changes.
            if (p.X != _last.X || p.Y != _last.Y)
            {
                _last = p;
                ColorPreviewChanged?.Invoke(ColorAt(p));
            }
            // A pick needs the button up on one tick and down on a later one. Holding the button
            // therefore picks once, and a press and release that both fall between two ticks, 30
            // ms apart, is not seen.
            if (down && !_wasDown)
            {
                // The timer stops before the event is raised, so no further tick can raise a
                // second pick while handlers run.
                Stop();
                ColorPicked?.Invoke(ColorAt(p));
            }
            _wasDown = down;
        }

        private static Color ColorAt(POINT p)
        {
            IntPtr dc = GetDC(IntPtr.Zero);
            uint pixel = GetPixel(dc, p.X, p.Y);
            ReleaseDC(IntPtr.Zero, dc);
            // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte. For
            // example, 0x00336699 gives R 0x99, G 0x66, B 0x33.
            return Color.FromRgb((byte)pixel, (byte)(pixel >> 8), (byte)(pixel >> 16));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT { public int X; public int Y; }

        [DllImport("user32.dll")] private static extern bool GetCursorPos(out POINT point);
        [DllImport("user32.dll")] private static extern short GetAsyncKeyState(int key);
        [DllImport("user32.dll")] private static extern IntPtr GetDC(IntPtr hwnd);
        [DllImport("user32.dll")] private static extern int ReleaseDC(IntPtr hwnd, IntPtr dc);
        [DllImport("gdi32.dll")] private static extern uint GetPixel(IntPtr dc, int x, int y);
    }

    /// <summary>
    /// A nearly clear window over the whole desktop while a colour is being picked, so the click
    /// reaches no other program, with a swatch of the colour under the mouse.
    /// </summary>
    public class ScreenColorStrawOverlay : Window
    {
        private readonly Border _swatch = new Border
        {
            Width = 40, Height = 40, Margin = new Thickness(10),
            BorderBrush = Brushes.White, BorderThickness = new Thickness(1),
            HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top,
        };

        public ScreenColorStrawOverlay()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            // An alpha of 1 rather than 0 keeps the window hit-testable, so the click lands here
            // and not on the program below. The window still looks empty.
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            Topmost = true;
            ShowInTaskbar = false;
            Cursor = Cursors.Cross;
            // The virtual-screen values span every monitor. Left and Top are negative when a
            // monitor lies left of or above the primary one.
            Left = SystemParameters.VirtualScreenLeft;
            Top = SystemParameters.VirtualScreenTop;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            Content = new Grid { Children = { _swatch } };
        }

        public void UpdatePreviewColor(Color color)
        {
            _swatch.Background = new SolidColorBrush(color);
        }
    }
}
