/*
 * The view model side of DeviceManagerService: one DeviceViewModel for each detected device.
 */
using System.Collections.ObjectModel;

namespace VelocityX.Class.Device_Data;

public partial class DeviceManagerService
{
    public ObservableCollection<DeviceViewModel> AllDevices { get; } = new();

    public DeviceManagerService(MainVM mainVM)
    {
        foreach (var data in Detect())
        {
            AllDevices.Add(new DeviceViewModel(data, mainVM));
        }
    }
}
