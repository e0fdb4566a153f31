using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using System.Windows.Controls;
using System;
using System.Linq;

namespace VelocityX
{
    /// <summary>
    /// Tracks the selected device and the page shown for it, and decides which lighting editors
    /// run.
    /// </summary>
    public class MainVM : ObservableObject
    {
        public readonly DeviceManagerService devicesManager;
        private object _currentPageViewModel;
        private DeviceViewModel _selectedDevice;

        public object CurrentPageViewModel
        {
            get => _currentPageViewModel;
            set => SetProperty(ref _currentPageViewModel, value);
        }
        /// <summary>
        /// Each read builds a new command object.
        /// </summary>
        public ICommand SelectDeviceCommand
        {
            get
            {
                return new RelayCommand<DeviceData>(SelectDevice);
            }
        }
        public ICommand NavigateToPerformanceCommand
        {
            get
            {
                return new RelayCommand(NavigateToGPUPerformance);
            }
        }
        public ICommand NavigateToSSDInfoCommand
        {
            get
            {
                return new RelayCommand(NavigateToSSDInfo);
            }
        }
        public ICommand NavigateToSSD_Cooler_PerfCommand
        {
            get
            {
                return new RelayCommand(NavigateToSSD_Cooler_Perf);
            }
        }
        public ICommand NavigateToSSD_Cooler_LightingCommand
        {
            get
            {
                return new RelayCommand(NavigateToSSD_Cooler_Lighting);
            }
        }
        public ICommand NavigateToHWLightingCommand
        {
            get
            {
                return new RelayCommand(NavigateToHWLightingPage);
            }
        }
        public ICommand NavigateToSWLightingEditorCommand
        {
            get
            {
                return new RelayCommand(NavigateToSWLightingEditor);
            }
        }

        public DeviceViewModel SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                // SetProperty returns false when the same device is picked again, so no navigation
                // happens then.
                if (SetProperty(ref _selectedDevice, value))
                {
                    if (value != null)
                    {
                        // Types are matched exactly; any other type leaves the current page
                        // unchanged.
                        if (value.TheDeviceData.Type == "GPU")
                        {
                            NavigateToGPUPerformance();
                        }
                        else if (value.TheDeviceData.Type == "SSD")
                        {
                            // Only this VID and DID pair gets the cooler page; other drives get
                            // the info page.
                            if (value.TheDeviceData.VID == "154B" && value.TheDeviceData.DID == "F015")
                                NavigateToSSD_Cooler_Perf();
                            else
                                NavigateToSSDInfo();
                        }
                    }
                }
            }
        }

        public MainVM()
        {
            // The service receives this view model while it is still being constructed.
            devicesManager = new DeviceManagerService(this);
        }

        private void SelectDevice(DeviceData deviceData)
        {
            if (deviceData == null) return;

            // A DeviceData not held by any listed view model is ignored.
            var targetVM = devicesManager.AllDevices
                .FirstOrDefault(vm => vm.TheDeviceData == deviceData);
            if (targetVM != null)
            {
                SelectedDevice = targetVM;
            }
        }

        /// <summary>
        /// Keeps every device's editor logic running while hiding its view, so software lighting
        /// continues behind other pages.
        /// </summary>
        private void Set_AllSWLightingRunningAsHidden()
        {
            foreach (var d in devicesManager.AllDevices)
            {
                if (d?.LightEffectEditor_VM != null)
                {
                    d.LightEffectEditor_VM.IsLogicActive = true;
                    d.LightEffectEditor_VM.IsViewActive = false;
                }
            }
        }

        private void NavigateToGPUPerformance()
        {
            // Only the selected device's editor is changed here; others keep their current flags.
            if (SelectedDevice?.LightEffectEditor_VM != null)
            {
                SelectedDevice.LightEffectEditor_VM.IsLogicActive = true;
                SelectedDevice.LightEffectEditor_VM.IsViewActive = false;
            }

            if (SelectedDevice != null)
                CurrentPageViewModel = SelectedDevice.GPU_Perf_View;
        }

        private void NavigateToHWLightingPage()
        {
            // Expects a selected device; each match builds a fresh page for that device's index
            // among its type.
            if (SelectedDevice.HWLightingPageId == Pages.PageId.GPU_Lighting_4090)
            {
                Set_AllSWLightingRunningAsHidden();
                var NVIDIA_Lighting = new Pages.GPU_Lighting_4090();
                NVIDIA_Lighting.DeviceId_inTheSameType = SelectedDevice.TheDeviceData.DeviceId_inTheSameType;
                CurrentPageViewModel = NVIDIA_Lighting;
            }
            else if (SelectedDevice.HWLightingPageId == Pages.PageId.GPU_Lighting_4070)
            {
                Set_AllSWLightingRunningAsHidden();
                var NVIDIA_Lighting = new Pages.GPU_Lighting_4070();
                NVIDIA_Lighting.DeviceId_inTheSameType = SelectedDevice.TheDeviceData.DeviceId_inTheSameType;
                CurrentPageViewModel = NVIDIA_Lighting;
            }
            else if (SelectedDevice.HWLightingPageId == Pages.PageId.GPU_Lighting_4060)
            {
                Set_AllSWLightingRunningAsHidden();
                var NVIDIA_Lighting = new Pages.GPU_Lighting_4060();
                NVIDIA_Lighting.DeviceId_inTheSameType = SelectedDevice.TheDeviceData.DeviceId_inTheSameType;
                CurrentPageViewModel = NVIDIA_Lighting;
            }
            else
            {
                // Unlike the other pages, this stops the selected device's editor logic as well as
                // hiding it.
                if (SelectedDevice?.LightEffectEditor_VM != null)
                {
                    SelectedDevice.LightEffectEditor_VM.IsLogicActive = false;
                    SelectedDevice.LightEffectEditor_VM.IsViewActive = false;
                }
                if (SelectedDevice != null)
                    CurrentPageViewModel = SelectedDevice.FWLighting_View;
            }

        }
        private void NavigateToSSDInfo()
        {
            Set_AllSWLightingRunningAsHidden();
            // A new page instance on every navigation, so page state is not kept.
            var SSD_Info_UC = Activator.CreateInstance(typeof(Pages.SSD_Perf)) as UserControl;
            CurrentPageViewModel = SSD_Info_UC;
        }
        private void NavigateToSSD_Cooler_Perf()
        {
            Set_AllSWLightingRunningAsHidden();
            var SSD_Info_UC = Activator.CreateInstance(typeof(Pages.SSD_Cooler_Perf)) as UserControl;
            CurrentPageViewModel = SSD_Info_UC;
        }
        private void NavigateToSSD_Cooler_Lighting()
        {
            Set_AllSWLightingRunningAsHidden();
            var SSD_Info_UC = Activator.CreateInstance(typeof(Pages.SSD_Cooler_Lighting)) as UserControl;
            CurrentPageViewModel = SSD_Info_UC;
        }
        private void NavigateToSWLightingEditor()
        {
            // The only page where the editor both runs and shows.
            if (SelectedDevice?.LightEffectEditor_VM != null)
            {
                SelectedDevice.LightEffectEditor_VM.IsLogicActive = true;
                SelectedDevice.LightEffectEditor_VM.IsViewActive = true;
            }
            // Expects a selected device.
            CurrentPageViewModel = SelectedDevice.LightEffectEditor_View;
        }
    }
}
