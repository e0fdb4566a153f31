/*
 * Describes one detected device; as a record it compares by property values, which
 * MainVM.SelectDevice relies on when matching device view models.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Library_VelocityX.Class.Device_Data;
using VelocityX.Class.Device_Data;
using VelocityX.Modules;

namespace VelocityX;

public record DeviceData {
    /// <summary>
    /// Index among devices of the same Type.
    /// </summary>
    public int DeviceId_inTheSameType { get; set; }
    public string Type { get; set; }
    public string BusType { get; set; }
    public string Name { get; set; } = string.Empty;
    public string SVID { get; set; }
    public string SSID { get; set; }
    public string MCUFW { get; set; }
    public string VID { get; set; }
    public string DID { get; set; }
}
