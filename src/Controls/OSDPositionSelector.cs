/*
 * Picks the corner where the frame-rate overlay shows. Each corner raises Rectangle_Click with its
 * name (Rectangle_TopLeft, Rectangle_TopRight, Rectangle_BottomLeft, Rectangle_BottomRight). It
 * hides when the pointer leaves it while canClose is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VelocityX.Controls
{
    public class OSDPositionSelector : UserControl
    {
        public event EventHandler<string> Rectangle_Click;

        public bool canClose = true;

        public OSDPositionSelector()
        {
            var grid = new Grid { Background = Brushes.White };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            foreach (var (name, row, column) in new[] { ("Rectangle_TopLeft", 0, 0), ("Rectangle_TopRight", 0, 1), ("Rectangle_BottomLeft", 1, 0), ("Rectangle_BottomRight", 1, 1) })
            {
                var corner = new Rectangle { Name = name, Fill = Brushes.Gray, Margin = new Thickness(2), Cursor = System.Windows.Input.Cursors.Hand };
                corner.MouseDown += (_, _) => Rectangle_Click?.Invoke(this, name);
                Grid.SetRow(corner, row);
                Grid.SetColumn(corner, column);
                grid.Children.Add(corner);
            }
            Content = grid;
            IsEnabled = false;
            IsEnabledChanged += (_, _) => Visibility = IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            Visibility = Visibility.Collapsed;
            MouseLeave += (_, _) => { if (canClose) IsEnabled = false; };
        }
    }
}
