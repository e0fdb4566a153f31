/*
 * The clock window that GPU_Perf opens: core and memory clock offsets of the GPU_VM within their
 * limits, the power cap (percent, between the driver's minimum and maximum policy, as GPU_Perf
 * reads them) and the frame-rate limit (0 for none). Apply sends the offsets with OC_apply and the
 * cap and limit the way a profile load does.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VelocityX.Class;
using VelocityX.Model;

namespace VelocityX.Pages
{
    public class window_clockAdv : Window
    {
        public window_clockAdv(GPU_VM gpuVM)
        {
            Title = "Clock offsets";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            // The sliders and number texts bind to this GPU_VM by property name. Dragging a slider
            // writes straight into the view model, and the Apply handler reads those values.
            DataContext = gpuVM;
            var panel = new StackPanel { Margin = new Thickness(10) };
            AddRow(panel, "Core offset (MHz)", nameof(GPU_VM.CoreManualOCvalue), new Binding(nameof(GPU_VM.CoreOcMin)), new Binding(nameof(GPU_VM.CoreOcMax)));
            AddRow(panel, "Memory offset (MHz)", nameof(GPU_VM.MemManualOCvalue), new Binding(nameof(GPU_VM.MemOcMin)), new Binding(nameof(GPU_VM.MemOcMax)));
            int gpu = Statics.SelectedDeviceId_inTheSameType;
            // The power row is added only when the policy query returns 0. Apply still sends
            // PowerCapManualvalue whether or not the row was shown.
            if (Dlls_Nvidia.Nvpower_GPU_ClientPowerPoliciesGetInfoStatus(gpu, out _, out uint powerMin, out uint powerMax, out _) == 0)
            {
                AddRow(panel, "Power limit (%)", nameof(GPU_VM.PowerCapManualvalue),
                    new Binding { Source = (double)(powerMin / 1000) }, new Binding { Source = (double)(powerMax / 1000) });
            }
            var frameRate = new TextBox { Margin = new Thickness(0, 2, 0, 6) };
            frameRate.SetBinding(TextBox.TextProperty, nameof(GPU_VM.FramerateManualvalue));
            frameRate.PreviewTextInput += Functions.CheckIsNumeric;
            panel.Children.Add(new TextBlock { Text = "Frame-rate limit (0 for none)" });
            panel.Children.Add(frameRate);
            var apply = new Button { Content = "Apply", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(12, 2, 12, 2) };
            apply.Click += (s, e) =>
            {
                // The offsets go first, through the view model. The cap and frame-rate limit then
                // go straight to the driver for the GPU captured when the window opened, not the
                // one selected at click time.
                gpuVM.OC_apply();
                // The percent is multiplied by 1000 and rounded to the driver's unit, the reverse
                // of the division above: 95.5 becomes 95500. The return codes of both calls are
                // discarded, so a refused cap or limit shows nothing.
                _ = Dlls_Nvidia.Nvpower_GPU_SetPowerCap(gpu, (uint)Math.Round(gpuVM.PowerCapManualvalue * 1000));
                _ = Dlls_Nvidia.Nvpower_GPU_GetSetFRL((int)gpuVM.FramerateManualvalue, out _, out _, out _);
            };
            panel.Children.Add(apply);
            Content = panel;
        }

        private static void AddRow(StackPanel panel, string label, string value, BindingBase min, BindingBase max)
        {
            var row = new DockPanel { Margin = new Thickness(0, 2, 0, 6) };
            var text = new TextBlock { Text = label, Width = 130 };
            var number = new TextBlock { Width = 50, TextAlignment = TextAlignment.Right };
            // Format "0" shows the bound double rounded to a whole number.
            number.SetBinding(TextBlock.TextProperty, new Binding(value) { StringFormat = "0" });
            // Ticks of 1 with snapping keep the slider on whole values between the bound minimum
            // and maximum.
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
