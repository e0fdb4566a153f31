/*
 * Detects the GPUs (through the vendor GPU library), the SSDs (through DiskInfoHelper), the SSD
 * cooler (through HID) and the DRAM modules (through DramService), records each as a DeviceData in
 * DeviceDataService.Instance.Detected_AllDevices and builds a DeviceViewModel for each.
 * DeviceId_inTheSameType counts from 0 within each Type.
 */
using System.Text;
using Microsoft.Win32;
using VelocityX.Class.Dram;

namespace VelocityX.Class.Device_Data;

public partial class DeviceManagerService
{
    public static List<DeviceData> Detect()
    {
        var devices = new List<DeviceData>();
        var displayIds = PciIds("Display");
        try
        {
            for (int gpu = 0; Dlls_Nvidia.SetupTheTarget(gpu) == 0; gpu++)
            {
                var name = new StringBuilder(64);
                Dlls_Nvidia.Nvpower_GPU_GetFullName(gpu, name, name.Capacity);
                var ids = displayIds.Where(p => p.VID == "10DE").ElementAtOrDefault(gpu);
                devices.Add(new DeviceData
                {
                    Type = "GPU",
                    DeviceId_inTheSameType = gpu,
                    BusType = "PCIe",
                    Name = name.ToString(),
                    // The card's lighting firmware follows its model, as named in Projects' catalogue.
                    MCUFW = Projects.projectArray.FirstOrDefault(p => p.Catalog == "GPU" && name.ToString().Contains(p.Name))?.Name ?? string.Empty,
                    VID = ids.VID ?? string.Empty,
                    DID = ids.DID ?? string.Empty,
                    SVID = ids.SVID ?? string.Empty,
                    SSID = ids.SSID ?? string.Empty,
                });
            }
        }
        catch (DllNotFoundException)
        {
            // no GPU library, no GPU
        }

        var storageIds = PciIds("SCSIAdapter");
        int ssd = 0;
        // Only NVMe drives, counted as SSD_Perf counts them.
        foreach (var drive in new DiskInfoHelper().Drives().Where(d => d.Descriptor.BusType == DiskInfoHelper.STORAGE_BUS_TYPE.NVMe))
        {
            string vid = Hex(drive.DriveID.PciVendorId), svid = Hex(drive.DriveID.PciSubsystemVendorId);
            devices.Add(new DeviceData
            {
                Type = "SSD",
                DeviceId_inTheSameType = ssd++,
                BusType = drive.Descriptor.BusType.ToString(),
                Name = drive.DriveID.ModelNumber?.Trim() ?? drive.Descriptor.ProductId?.Trim() ?? drive.ToString(),
                MCUFW = drive.DriveID.FirmwareRevision?.Trim() ?? string.Empty,
                VID = vid,
                SVID = svid,
                DID = storageIds.FirstOrDefault(p => p.VID == vid && p.SVID == svid).DID ?? string.Empty,
            });
        }

        // The SSD cooler (USB HID), after the NVMe drives; MainVM gives it the cooler pages by its IDs.
        try
        {
            if (HID.Get_ProductName(out string cooler))
                devices.Add(new DeviceData { Type = "SSD", DeviceId_inTheSameType = ssd++, BusType = "USB", Name = cooler, VID = "154B", DID = "F015" });
        }
        catch (DllNotFoundException)
        {
            // no HID library, no cooler
        }

        var dram = DramService.Detect();
        for (int i = 0; i < dram.Count; i++)
        {
            devices.Add(new DeviceData { Type = "DRAM", DeviceId_inTheSameType = i, BusType = "SMBus", Name = dram[i].Name });
        }

        DeviceDataService.Instance.Detected_AllDevices = devices;
        return devices;
    }

    /// <summary>NVMe identify data gives the PCI IDs in decimal; DeviceData keeps them as 4 hex digits.</summary>
    private static string Hex(string value) => int.TryParse(value, out var id) ? id.ToString("X4") : string.Empty;

    /// <summary>
    /// The PCI IDs of the devices of one class that Windows lists, read from their
    /// VEN_vvvv&amp;DEV_dddd&amp;SUBSYS_ssssvvvv keys.
    /// </summary>
    private static List<(string VID, string DID, string SSID, string SVID)> PciIds(string deviceClass)
    {
        var ids = new List<(string, string, string, string)>();
        if (!OperatingSystem.IsWindows()) return ids;
        using var pci = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\PCI");
        foreach (var key in pci?.GetSubKeyNames() ?? [])
        {
            var parts = key.Split('&');
            using var device = pci.OpenSubKey(key);
            if (parts.Length < 3 || parts[2].Length < 15 || device == null) continue;
            if (!device.GetSubKeyNames().Any(i => device.OpenSubKey(i)?.GetValue("Class") as string == deviceClass)) continue;
            ids.Add((parts[0][4..], parts[1][4..], parts[2][7..11], parts[2][11..15]));
        }
        return ids;
    }
}
