/*
 * The clock window that GPU_Perf opens: core and memory clock offsets of the GPU_VM within their
 * limits, applied with OC_apply.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace VelocityX.Pages
{
    public class window_clockAdv : Window
    {
        public window_clockAdv(GPU_VM gpuVM)
        {
            Title = "Clock offsets";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            DataContext = gpuVM;
            var panel = new StackPanel { Margin = new Thickness(10) };
            AddRow(panel, "Core offset (MHz)", nameof(GPU_VM.CoreManualOCvalue), nameof(GPU_VM.CoreOcMin), nameof(GPU_VM.CoreOcMax));
            AddRow(panel, "Memory offset (MHz)", nameof(GPU_VM.MemManualOCvalue), nameof(GPU_VM.MemOcMin), nameof(GPU_VM.MemOcMax));
            var apply = new Button { Content = "Apply", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(12, 2, 12, 2) };
            apply.Click += (s, e) => gpuVM.OC_apply();
            panel.Children.Add(apply);
            Content = panel;
        }

        private static void AddRow(StackPanel panel, string label, string value, string min, string max)
        {
            var row = new DockPanel { Margin = new Thickness(0, 2, 0, 6) };
            var text = new TextBlock { Text = label, Width = 130 };
            var number = new TextBlock { Width = 50, TextAlignment = TextAlignment.Right };
            number.SetBinding(TextBlock.TextProperty, new Binding(value) { StringFormat = "0" });
            var slider = new Slider { IsSnapToTickEnabled = true, TickFrequency = 1 };
            slider.SetBinding(RangeBase.MinimumProperty, min);
            slider.SetBinding(RangeBase.MaximumProperty, max);
            slider.SetBinding(RangeBase.ValueProperty, new Binding(value) { Mode = BindingMode.TwoWay });
            DockPanel.SetDock(text, Dock.Left);
            DockPanel.SetDock(number, Dock.Right);
            row.Children.Add(text);
            row.Children.Add(number);
            row.Children.Add(slider);
            panel.Children.Add(row);
        }
    }
}
