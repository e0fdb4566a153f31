/*
 * Holds a shared, initially empty list of detected devices, reached through the replaceable static
 * Instance.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace VelocityX;

public class DeviceDataService {
    // 單例模式確保全局共享
    public static DeviceDataService Instance { get; set; } = new DeviceDataService();

    /// <summary>
    /// Every detected device, shared through Instance, which can itself be replaced.
    /// </summary>
    public List<DeviceData> Detected_AllDevices { get; set; } = new List<DeviceData>();

    public DeviceDataService() {
    }
}
