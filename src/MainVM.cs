/*
 * Keeps the main window's navigation state: the selected device and the page object in
 * CurrentPageViewModel, which every navigation method replaces. Selecting a device, directly or
 * through SelectDeviceCommand, picks a default page from the device's Type, while the other
 * commands open pages for the current SelectedDevice. Each page change also sets the lighting
 * editors' IsLogicActive and IsViewActive flags, either on every device or on the selected one,
 * according to the page opened.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using H.NotifyIcon.Interop;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelocityX.Class;
using VelocityX.Class.Device_Data;
using VelocityX.Class.Dram;
using VelocityX.Pages;
using VelocityX.SMBus;

namespace VelocityX;

public class MainVM : ObservableObject
{
	public readonly DeviceManagerService devicesManager;

	private object _currentPageViewModel;
	private DeviceViewModel _selectedDevice;

	public object CurrentPageViewModel
	{
		get { return _currentPageViewModel; }
		set { SetProperty(ref _currentPageViewModel, value); }
	}

	/// <summary>
	/// Each command property returns a new RelayCommand on every get; all act on SelectedDevice
	/// except SelectDeviceCommand, which takes the DeviceData to select.
	/// </summary>
	public ICommand SelectDeviceCommand => new RelayCommand<DeviceData>(SelectDevice);
	public ICommand NavigateToPerformanceCommand => new RelayCommand(NavigateToGPUPerformance);
	public ICommand NavigateToSSDInfoCommand => new RelayCommand(NavigateToSSDInfo);
	public ICommand NavigateToSSD_Cooler_PerfCommand => new RelayCommand(NavigateToSSD_Cooler_Perf);
	public ICommand NavigateToSSD_Cooler_LightingCommand => new RelayCommand(NavigateToSSD_Cooler_Lighting);
	public ICommand NavigateToHWLightingCommand => new RelayCommand(NavigateToHWLightingPage);
	public ICommand NavigateToSWLightingEditorCommand => new RelayCommand(NavigateToSWLightingEditor);

	public DeviceViewModel SelectedDevice
	{
		get { return _selectedDevice; }
		set
		{
			// SetProperty returns false when the value is unchanged, so choosing the already
			// selected device does not navigate again; null, and types other than DRAM, GPU and
			// SSD, change the selection without changing the page.
			if( SetProperty( ref _selectedDevice, value ) && value != null )
			{
				// The pages read the device's index within its type from here.
				Model.Statics.SelectedDeviceId_inTheSameType = value.TheDeviceData.DeviceId_inTheSameType;
				if( value.TheDeviceData.Type == "DRAM" )
				{
					Set_AllSWLightingRunningAsHidden();

					var dramDevices = DramService.Devices;
					int index = value.TheDeviceData.DeviceId_inTheSameType;
					// An id past the end of the DRAM service's list leaves the current page as it
					// is, for example id 2 when two modules are listed.
					if( index < dramDevices.Count )
					{
						CurrentPageViewModel = new DramLightingPage( dramDevices[index] );
					}
				}
				else if( value.TheDeviceData.Type == "GPU" )
				{
					NavigateToGPUPerformance();
				}
				else if( value.TheDeviceData.Type == "SSD" )
				{
					// Only the drive with VID 154B and DID F015 gets the cooler performance page;
					// every other SSD opens the info page.
					if( value.TheDeviceData.VID == "154B" && value.TheDeviceData.DID == "F015")
					{
						NavigateToSSD_Cooler_Perf();
					}
					else
					{
						NavigateToSSDInfo();
					}
				}
			}
		}
	}

	public MainVM()
	{
		devicesManager = new DeviceManagerService( this );
		// Pages ask for another page by sending its PageId (the lighting editor's Performance tab).
		WeakReferenceMessenger.Default.Register<PageNavigationMessage>( this, ( r, m ) =>
		{
			switch( m.Value )
			{
				case PageId.GPU_Perf: NavigateToGPUPerformance(); break;
				case PageId.GPU_Lighting_5090: case PageId.GPU_Lighting_5070: case PageId.GPU_Lighting_5060:
				case PageId.GPU_Lighting_4090: case PageId.GPU_Lighting_4070: case PageId.GPU_Lighting_4060:
					NavigateToHWLightingPage(); break;
				case PageId.SWLightingEditor: NavigateToSWLightingEditor(); break;
				case PageId.SSD_Perf: NavigateToSSDInfo(); break;
				case PageId.SSD_Cooler_Perf: NavigateToSSD_Cooler_Perf(); break;
				case PageId.SSD_Cooler_Lighting: NavigateToSSD_Cooler_Lighting(); break;
			}
		} );
	}

	private void SelectDevice( DeviceData deviceData )
	{
		if( deviceData == null ) return;

		// DeviceData is a record, so == compares property values rather than references, and the
		// first entry with equal data is chosen.
		var device = devicesManager.AllDevices
			.FirstOrDefault( vm => vm.TheDeviceData == deviceData );

		if( device != null ) SelectedDevice = device;
	}

	private void Set_AllSWLightingRunningAsHidden()
	{
		foreach( var p in devicesManager.AllDevices )
		{
			if( p?.LightEffectEditor_VM == null )
			{
				continue;
			}
			// Every device that has an editor keeps its lighting logic active while its view is
			// hidden.
			p.LightEffectEditor_VM.IsLogicActive = true;
			p.LightEffectEditor_VM.IsViewActive = false;
		}
	}

	private void NavigateToGPUPerformance()
	{
		if( SelectedDevice?.LightEffectEditor_VM != null )
		{
			SelectedDevice.LightEffectEditor_VM.IsLogicActive = true;
			SelectedDevice.LightEffectEditor_VM.IsViewActive = false;
		}

		if( SelectedDevice != null )
		{
			// The performance page is taken from the device view model, not created here, unlike
			// the SSD and GPU lighting pages.
			CurrentPageViewModel = SelectedDevice.GPU_Perf_View;
		}
	}

	private void NavigateToHWLightingPage()
	{
		if( SelectedDevice?.HWLightingPageId == PageId.GPU_Lighting_4090 )
		{
			Set_AllSWLightingRunningAsHidden();
			// Each GPU lighting page receives the device's index among devices of the same type.
			CurrentPageViewModel = new GPU_Lighting_4090() {
				DeviceId_inTheSameType = SelectedDevice.TheDeviceData.DeviceId_inTheSameType
			};
		}
		else if( SelectedDevice?.HWLightingPageId == PageId.GPU_Lighting_4070 )
		{
			Set_AllSWLightingRunningAsHidden();
			CurrentPageViewModel = new GPU_Lighting_4070() {
				DeviceId_inTheSameType = SelectedDevice.TheDeviceData.DeviceId_inTheSameType
			};
		}
		else if( SelectedDevice?.HWLightingPageId == PageId.GPU_Lighting_4060 )
		{
			Set_AllSWLightingRunningAsHidden();
			CurrentPageViewModel = new GPU_Lighting_4060() {
				DeviceId_inTheSameType = SelectedDevice.TheDeviceData.DeviceId_inTheSameType
			};
		}
		else
		{
			if( SelectedDevice?.LightEffectEditor_VM != null )
			{
				// Other devices show the firmware lighting view, with the software editor's logic
				// switched off as well as its view.
				SelectedDevice.LightEffectEditor_VM.IsLogicActive = false;
				SelectedDevice.LightEffectEditor_VM.IsViewActive = false;
			}

			if( SelectedDevice != null )
			{
				CurrentPageViewModel = SelectedDevice.FWLighting_View;
			}
		}
	}

	private void NavigateToSSDInfo()
	{
		Set_AllSWLightingRunningAsHidden();
		// SSD pages are created anew on each navigation and are given no device data.
		CurrentPageViewModel = new SSD_Perf();
	}

	private void NavigateToSSD_Cooler_Perf()
	{
		Set_AllSWLightingRunningAsHidden();
		CurrentPageViewModel = new SSD_Cooler_Perf();
	}

	private void NavigateToSSD_Cooler_Lighting()
	{
		Set_AllSWLightingRunningAsHidden();
		CurrentPageViewModel = new SSD_Cooler_Lighting();
	}

	private void NavigateToSWLightingEditor()
	{
		if( SelectedDevice?.LightEffectEditor_VM != null )
		{
			// If the user wanna edit the SW lighting editor, allow the SW lighting logic don't get affected by the FW Lighting Page.
			SelectedDevice.LightEffectEditor_VM.IsLogicActive = true;
			SelectedDevice.LightEffectEditor_VM.IsViewActive = true;
		}

		if( SelectedDevice != null )
		{
			CurrentPageViewModel = SelectedDevice.LightEffectEditor_View;
		}
	}
}
