/*
 * The GPU information window that GPU_Perf opens: name, VBIOS and driver of the selected card.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using VelocityX.Class;
using VelocityX.Model;

namespace VelocityX.Pages
{
    public class window_info : Window
    {
        public window_info()
        {
            Title = "GPU information";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            int gpu = Statics.SelectedDeviceId_inTheSameType;
            // Each buffer holds 256 characters, and each call below is given its buffer's capacity
            // as the length.
            var name = new StringBuilder(256);
            var vbios = new StringBuilder(256);
            var branch = new StringBuilder(256);
            Dlls_Nvidia.Nvpower_GPU_GetFullName(gpu, name, name.Capacity);
            Dlls_Nvidia.Nvpower_GPU_GetVbiosVersionString(gpu, vbios, vbios.Capacity);
            // The return codes are not checked. The driver version is split at the hundreds, so
            // 53112 prints as 531.12 and 9 prints as 0.09.
            Dlls_Nvidia.Nvpower_SYS_GetDisplayDriverInfo(out int driverVersion, branch, branch.Capacity);
            Content = new TextBlock
            {
                Margin = new Thickness(10),
                Text = $"Name: {name}\nVBIOS: {vbios}\nDriver: {driverVersion / 100}.{driverVersion % 100:00} ({branch})",
            };
        }
    }
}
