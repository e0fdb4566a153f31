/*
 * Describes one detected device; as a record it compares by property values, which
 * MainVM.SelectDevice relies on when matching device view models.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace VelocityX;

/// <summary>
/// Equality and hashing use every property's current value, so never mutate an instance while
/// it is a key.
/// </summary>
public record DeviceData {
    /// <summary>
    /// Index among devices of the same Type.
    /// </summary>
    public int DeviceId_inTheSameType { get; set; }
    public string Type { get; set; } = string.Empty;
    public string BusType { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string SVID { get; set; } = string.Empty;
    public string SSID { get; set; } = string.Empty;
    public string MCUFW { get; set; } = string.Empty;
    public string VID { get; set; } = string.Empty;
    public string DID { get; set; } = string.Empty;
}
