using System;


namespace VelocityX
{
    /// <summary>
    /// Equality and hashing use every property's current value, so never mutate an instance while
    /// it is a key.
    /// </summary>
    public record DeviceData
    {
        public int DeviceId_inTheSameType { get; set; } = 0;
        public string Type { get; set; } = string.Empty;
        public string BusType { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string SVID { get; set; } = string.Empty;
        public string SSID { get; set; } = string.Empty;
        public string MCUFW { get; set; } = string.Empty;
        public string VID { get; set; } = string.Empty;   
        public string DID { get; set; } = string.Empty; 
    }
}
