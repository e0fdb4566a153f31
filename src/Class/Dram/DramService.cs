/*
 * The DRAM modules with ENE lighting controllers, found over the VxSmbus driver. Detect opens the
 * driver once and scans the bus; without the driver the list stays empty.
 */
namespace VelocityX.Class.Dram;

public static class DramService
{
    private static VxSmbusClient? _bus;

    /// <summary>Indexed by DeviceData.DeviceId_inTheSameType of the DRAM devices.</summary>
    public static List<EneDram> Devices { get; private set; } = new();

    public static List<EneDram> Detect()
    {
        _bus ??= VxSmbusClient.TryOpen();
        Devices = _bus == null ? new List<EneDram>() : EneDram.Scan(_bus);
        return Devices;
    }
}
