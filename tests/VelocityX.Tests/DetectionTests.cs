using Xunit;
using VelocityX.Class.Device_Data;

namespace VelocityX.Tests;

public class DetectionTests
{
    [Fact]
    public void DevicesAreListedWithIdsCountedPerType()
    {
        Stubs.stub_nvpower_reset();
        Stubs.stub_nvpower_add_gpu("NVIDIA GeForce RTX 4090");
        Stubs.stub_nvpower_add_gpu("NVIDIA GeForce RTX 5070");
        Stubs.stub_smbus_reset(1);
        Stubs.stub_smbus_add_module(0, 0x70, "DIMM_LED-0102", 8);
        Stubs.stub_smbus_add_module(1, 0x71, "DIMM_LED-0102", 8);

        DeviceManagerService.Detect();

        // MCUFW is expected to hold the model digits for a GPU and to stay empty for DRAM.
        var listed = DeviceDataService.Instance.Detected_AllDevices.Select(d => (d.Type, d.DeviceId_inTheSameType, d.MCUFW));
        Assert.Equal(new[] { ("GPU", 0, "4090"), ("GPU", 1, "5070"), ("DRAM", 0, ""), ("DRAM", 1, "") }, listed);
        Assert.Equal("NVIDIA GeForce RTX 5070", DeviceDataService.Instance.Detected_AllDevices[1].Name);
        Assert.Equal(2, Class.Dram.DramService.Devices.Count);
    }
}
