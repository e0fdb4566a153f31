using System.Windows;
using VelocityX.Class;
using VelocityX.Model;

namespace VelocityX
{
    public partial class MainWindow : Window
    {
        /// <summary>While "0", GPU_Perf restores the last chosen profile when it loads; it starts so.</summary>
        public string exitcode = "0";

        public MainWindow()
        {
            InitializeComponent();
            var vm = new MainVM();
            DataContext = vm;
            // devicesManager is a field, which a binding cannot reach.
            listbox_devices.ItemsSource = vm.devicesManager.AllDevices;
        }

        /// <summary>Hands the selected GPU's fans back to automatic control.</summary>
        public static void Nvpower_restoreCoolerSettings()
            => Dlls_Nvidia.Nvpower_restoreCoolerSettings(Statics.SelectedDeviceId_inTheSameType);

        /// <summary>Sets the selected GPU's fans to a fixed level in percent.</summary>
        public static void Nvpower_GPU_SetCoolerLevels(uint level)
            => Dlls_Nvidia.Nvpower_GPU_SetCoolerLevels(Statics.SelectedDeviceId_inTheSameType, level);
    }
}
