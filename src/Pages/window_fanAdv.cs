/*
 * The fan curve window that GPU_Perf opens: the five points of GPU_Perf.points (chart pixels,
 * Y upward, 3 pixels a degree and a percent) as dots that can be dragged, the line through them,
 * and GPU_Perf.temperatures, the fan level for each whole degree that curve mode 3 writes. Its
 * button puts the fan in that mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VelocityX.Pages
{
    public class window_fanAdv : Window
    {
        private const double ChartSize = 300;
        private const double DotSize = 10;
        private readonly GPU_VM _gpuVM;
        private readonly Canvas _chart = new Canvas { Width = ChartSize, Height = ChartSize, Background = Brushes.Black, ClipToBounds = true };
        private readonly Polyline _line = new Polyline { StrokeThickness = 1.5 };
        private readonly Rectangle[] _dots = new Rectangle[6];
        private int _dragged;

        public window_fanAdv(GPU_VM gpuVM)
        {
            _gpuVM = gpuVM;
            Title = "Fan curve";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            _chart.Children.Add(_line);
            for (int i = 1; i <= 5; i++)
            {
                var dot = new Rectangle { Width = DotSize, Height = DotSize, Tag = i };
                dot.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding(nameof(GPU_VM.Rec_Dot_Color)) { Source = gpuVM });
                dot.MouseLeftButtonDown += (s, e) => { _dragged = (int)((FrameworkElement)s).Tag; ((UIElement)s).CaptureMouse(); };
                dot.MouseMove += Dot_MouseMove;
                dot.MouseLeftButtonUp += (s, e) => { _dragged = 0; ((UIElement)s).ReleaseMouseCapture(); ExportPolylineToArray(); };
                _dots[i] = dot;
                _chart.Children.Add(dot);
            }
            // Curve mode: the page's tick then sends GPU_Perf.temperatures.
            var useCurve = new Button { Content = "Use this curve", Margin = new Thickness(0, 6, 0, 0) };
            useCurve.Click += (s, e) => _gpuVM.FanControlMode = 3;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(_chart);
            panel.Children.Add(useCurve);
            Content = panel;
            ExportFromCenterPointToRecDot();
            DrawTheLinebetweenRectDots(new Pen(gpuVM.Rec_Dot_Color, 1.5));
            ExportPolylineToArray();
        }

        /// <summary>Places each dot centred on its point.</summary>
        public void ExportFromCenterPointToRecDot()
        {
            for (int i = 1; i <= 5; i++)
            {
                Canvas.SetLeft(_dots[i], GPU_Perf.points[i].X - DotSize / 2);
                Canvas.SetTop(_dots[i], ChartSize - GPU_Perf.points[i].Y - DotSize / 2);
            }
        }

        /// <summary>Draws the curve: flat from the left edge to point 1, through the five points, flat to the right edge.</summary>
        public void DrawTheLinebetweenRectDots(Pen _pen)
        {
            GPU_Perf.points[0] = new Point(0, GPU_Perf.points[1].Y);
            GPU_Perf.points[6] = new Point(ChartSize, GPU_Perf.points[5].Y);
            _line.Stroke = _pen.Brush;
            _line.StrokeThickness = _pen.Thickness;
            _line.Points.Clear();
            foreach (var p in GPU_Perf.points)
            {
                _line.Points.Add(new Point(p.X, ChartSize - p.Y));
            }
        }

        /// <summary>Fills the fan level (percent) for each degree from 0 to 100 along the curve.</summary>
        public void ExportPolylineToArray()
        {
            var points = GPU_Perf.points;
            for (int t = 0; t <= 100; t++)
            {
                double x = t * ChartSize / 100;
                int i = 1;
                while (i < 6 && points[i].X < x) i++;
                var a = points[i - 1];
                var b = points[i];
                double y = b.X == a.X ? b.Y : a.Y + (b.Y - a.Y) * (x - a.X) / (b.X - a.X);
                GPU_Perf.temperatures[t] = (int)Math.Round(Math.Clamp(y * 100 / ChartSize, 0, 100));
            }
        }

        private void Dot_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragged == 0) return;
            var pos = e.GetPosition(_chart);
            var points = GPU_Perf.points;
            double left = _dragged == 1 ? 0 : points[_dragged - 1].X + DotSize;
            double right = _dragged == 5 ? ChartSize : points[_dragged + 1].X - DotSize;
            double x = Math.Clamp(pos.X, left, Math.Max(left, right));
            double y = Math.Clamp(ChartSize - pos.Y, 0, ChartSize);
            points[_dragged] = new Point(x, y);
            ExportFromCenterPointToRecDot();
            DrawTheLinebetweenRectDots(new Pen(_gpuVM.Rec_Dot_Color, 1.5));
        }
    }
}
