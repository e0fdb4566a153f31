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
        private readonly Dictionary<string, (ProgressBar Bar, TextBlock Value)> _rows = new();

        public window_ECG()
        {
            Title = "GPU monitor";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            var panel = new StackPanel { Margin = new Thickness(10) };
            foreach (var name in new[] { "Core clock", "Memory clock", "GPU usage", "Memory usage", "Temperature", "Fan speed", "Power", "Core voltage" })
            {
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
            bar.Maximum = Math.Max(max, 1);
            bar.Value = value;
            text.Text = value.ToString();
        }

        private int _coreSpeedMax, _memSpeedMax, _coreUsageMax, _memUsageMax, _temperatureMax, _fanSpeedMax, _powerMax, _voltageMax;

        public int CoreSpeedStatus_max { get => _coreSpeedMax; set => _coreSpeedMax = value; }
        public int CoreSpeedStatus { set => Show("Core clock", value, _coreSpeedMax); }
        public int MemSpeedStatus_max { get => _memSpeedMax; set => _memSpeedMax = value; }
        public int MemSpeedStatus { set => Show("Memory clock", value, _memSpeedMax); }
        public int CoreUsageStatus_max { get => _coreUsageMax; set => _coreUsageMax = value; }
        public int CoreUsageStatus { set => Show("GPU usage", value, _coreUsageMax); }
        public int MEMUsageStatus_max { get => _memUsageMax; set => _memUsageMax = value; }
        public int MEMUsageStatus { set => Show("Memory usage", value, _memUsageMax); }
        public int CoreTemperatureStatus_max { get => _temperatureMax; set => _temperatureMax = value; }
        public int CoreTemperatureStatus { set => Show("Temperature", value, _temperatureMax); }
        public int FanSpeedStatus_max { get => _fanSpeedMax; set => _fanSpeedMax = value; }
        public int FanSpeedStatus { set => Show("Fan speed", value, _fanSpeedMax); }
        public int PowerUsageStatus_max { get => _powerMax; set => _powerMax = value; }
        public int PowerUsageStatus { set => Show("Power", value, _powerMax); }
        public int CoreVoltageStatus_max { get => _voltageMax; set => _voltageMax = value; }
        public int CoreVoltageStatus { set => Show("Core voltage", value, _voltageMax); }
    }
}
