/*
 * Effect modes written to and read from the controller's mode register; ReadState accepts only
 * these values.
 */
namespace VelocityX.Class.Dram;

public enum EneMode : byte
{
    Manual = 0,
    Static = 1,
    Breathing = 2,
    Strobing = 3,
    ColorCycle = 4,
    Rainbow = 5,
    BreathRainbow = 6,
    Comet = 7,
    RainbowComet = 8,
    MovingFlash = 9,
    FlashAndDash = 10,
    Wave = 11,
    GlowingYoyo = 12,
    StarryNight = 13,
    Default = 255,
}
