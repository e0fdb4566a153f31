/*
 * Holds a shared, initially empty list of detected devices, reached through the replaceable static
 * Instance.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Library_VelocityX.Class.Device_Data;

namespace VelocityX;

public class DeviceDataService {
    public static DeviceDataService Instance { get; set; } = new DeviceDataService();

    public List<DeviceData> Detected_AllDevices { get; set; } = new List<DeviceData>();

    public DeviceDataService() {
    }
}
