/*
 * One catalogue entry of Projects: a card model with its lighting effects, and the effect and
 * SSID the lighting pages work on.
 */
namespace VelocityX;

public class ProjectClass
{
    public string Catalog { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string ID { get; set; } = string.Empty;
    public int StaticLEDmount { get; set; }
    public int DefaultEffect { get; set; }
    public LightingEffectClass[] LightingEffects { get; set; } = [];
    public LightingEffectClass CurEffect { get; set; }
}

public class LightingEffectClass
{
    public string Target { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int MCUeffectMode { get; set; }
    public int Speed_max { get; set; }
    public int Speed_min { get; set; }
    public int Speed_default { get; set; }
    public int Speed_cur { get; set; }
    public bool ColorPickerEnable { get; set; }
    public bool BrightnessEnable { get; set; }
    public bool SpeedEnable { get; set; }
    public bool DirectionEnable { get; set; }
    public bool QuantityEnable { get; set; }
    public bool IsDefault { get; set; }
}
