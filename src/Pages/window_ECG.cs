/*
 * The GPU monitor window that GPU_Perf opens: every reading it pushes, shown as a bar against its
 * maximum and as a number.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelocityX.Pages
{
    public class window_ECG : Window
    {
        /// <summary>
        /// Rows are keyed by their label text, and each setter passes the same string to Show. A
        /// label renamed in the list below must be renamed in its setter too, or Show throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, (ProgressBar Bar, TextBlock Value)> _rows = new();

        public window_ECG()
        {
            Title = "GPU monitor";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            var panel = new StackPanel { Margin = new Thickness(10) };
            foreach (var name in new[] { "Core clock", "Memory clock", "GPU usage", "Memory usage", "Temperature", "Fan speed", "Power", "Core voltage" })
            {
                // The label and value are added first and docked left and right. The bar is added
                // last, so it fills the space between them, since LastChildFill is true by
                // default.
                var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
                var label = new TextBlock { Text = name, Width = 110 };
                var value = new TextBlock { Width = 80, TextAlignment = TextAlignment.Right };
                var bar = new ProgressBar { Height = 14 };
                DockPanel.SetDock(label, Dock.Left);
                DockPanel.SetDock(value, Dock.Right);
                row.Children.Add(label);
                row.Children.Add(value);
                row.Children.Add(bar);
                panel.Children.Add(row);
                _rows[name] = (bar, value);
            }
            Content = panel;
        }

        private void Show(string name, int value, int max)
        {
            var (bar, text) = _rows[name];
            // A max of 0 or less is raised to 1 so the bar always has a range. ProgressBar clamps
            // Value into its range, so with max 0 and a reading of 60 the bar shows full while the
            // text shows 60.
            bar.Maximum = Math.Max(max, 1);
            bar.Value = value;
            text.Text = value.ToString();
        }

        /// <summary>
        /// Each _max must be set before its reading, because the reading's setter passes the
        /// current max to Show. Readings are write-only and are not kept, so changing a max alone
        /// does not redraw its bar.
        /// </summary>
        public int CoreSpeedStatus_max { get; set; }
        public int CoreSpeedStatus { set => Show("Core clock", value, CoreSpeedStatus_max); }
        public int MemSpeedStatus_max { get; set; }
        public int MemSpeedStatus { set => Show("Memory clock", value, MemSpeedStatus_max); }
        public int CoreUsageStatus_max { get; set; }
        public int CoreUsageStatus { set => Show("GPU usage", value, CoreUsageStatus_max); }
        public int MEMUsageStatus_max { get; set; }
        public int MEMUsageStatus { set => Show("Memory usage", value, MEMUsageStatus_max); }
        public int CoreTemperatureStatus_max { get; set; }
        public int CoreTemperatureStatus { set => Show("Temperature", value, CoreTemperatureStatus_max); }
        public int FanSpeedStatus_max { get; set; }
        public int FanSpeedStatus { set => Show("Fan speed", value, FanSpeedStatus_max); }
        public int PowerUsageStatus_max { get; set; }
        public int PowerUsageStatus { set => Show("Power", value, PowerUsageStatus_max); }
        public int CoreVoltageStatus_max { get; set; }
        public int CoreVoltageStatus { set => Show("Core voltage", value, CoreVoltageStatus_max); }
    }
}
