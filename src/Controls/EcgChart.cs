/*
 * A scrolling line chart of the last readings, each drawn against its maximum (the SSD cooler
 * page's temperature and fan charts).
 */
using System.Windows;
using System.Windows.Media;

namespace VelocityX.Controls
{
    public class EcgChart : FrameworkElement
    {
        private readonly List<double> _ratios = new();
        public Brush Stroke { get; set; } = Brushes.LimeGreen;

        public void FeedData(int value, int max)
        {
            _ratios.Add(max <= 0 ? 0 : Math.Clamp((double)value / max, 0, 1));
            if (_ratios.Count > 60) _ratios.RemoveAt(0);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var pen = new Pen(Stroke, 1.5);
            double step = ActualWidth / 59;
            for (int i = 1; i < _ratios.Count; i++)
            {
                dc.DrawLine(pen, new Point((i - 1) * step, ActualHeight * (1 - _ratios[i - 1])), new Point(i * step, ActualHeight * (1 - _ratios[i])));
            }
        }
    }

    /// <summary>
    /// Draws a line through chart points given with Y upward from the bottom.
    /// </summary>
    public class PolyLineChart : FrameworkElement
    {
        private Point[] _points = Array.Empty<Point>();
        private int _height;
        private Pen _pen;

        public void DrawLine(Point[] points, int height, Pen pen)
        {
            _points = points;
            _height = height;
            _pen = pen;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            for (int i = 1; i < _points.Length; i++)
            {
                dc.DrawLine(_pen, new Point(_points[i - 1].X, _height - _points[i - 1].Y), new Point(_points[i].X, _height - _points[i].Y));
            }
        }
    }
}
