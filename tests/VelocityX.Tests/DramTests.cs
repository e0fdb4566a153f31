using VelocityX.Class.Dram;
using Xunit;

namespace VelocityX.Tests;

public class DramTests
{
    [Fact]
    public void ScanFindsModulesAndMovesTheOneAtTheSpareAddress()
    {
        Stubs.stub_smbus_reset(1);
        Stubs.stub_smbus_add_module(0, 0x70, "AUDA0-E6K5-0101", 12);
        Stubs.stub_smbus_add_module(2, 0x77, "DIMM_LED-0102", 8);
        using var bus = VxSmbusClient.TryOpen();

        var found = EneDram.Scan(bus);

        // The module added at 0x77 is expected to be reported at 0x72, while the one at 0x70 keeps
        // its address.
        Assert.Equal(new byte[] { 0x70, 0x72 }, found.Select(d => d.Address));
        Assert.Equal(new[] { "AUDA0-E6K5-0101", "DIMM_LED-0102" }, found.Select(d => d.Name));
        Assert.Equal(new[] { 12, 8 }, found.Select(d => d.LedCount));
    }

    [Fact]
    public void EffectWithColoursReadsBack()
    {
        Stubs.stub_smbus_reset(1);
        Stubs.stub_smbus_add_module(1, 0x71, "AUDA0-E6K5-0101", 11);
        using var bus = VxSmbusClient.TryOpen();
        var dram = Assert.Single(EneDram.Scan(bus));

        Assert.True(dram.SetEffect(EneMode.Comet, [(255, 0, 0), (0, 128, 0), (0, 0, 64)], speed: 1, reverse: true));
        var state = dram.ReadState().Value;

        Assert.Equal(EneMode.Comet, state.Mode);
        Assert.Equal(1, state.Speed);
        Assert.True(state.Reverse);
        Assert.Equal(11, state.Colors.Length);
        // Three colours spread over 11 LEDs repeat in turn, so LED 10 gets colour 10 mod 3 = 1,
        // the green (0,128,0).
        Assert.Equal(((byte)0, (byte)128, (byte)0), state.Colors[10]);
        // 0x8160 + 30 + 2 is the third byte of LED 10's triple, which holds green because the
        // bytes are stored in R,B,G order.
        Assert.Equal(128, Stubs.stub_smbus_register(0x71, 0x8160 + 10 * 3 + 2)); // v2 effect bank, stored R,B,G
    }

    [Fact]
    public void BusWithoutModulesOrDriverListsNone()
    {
        Stubs.stub_smbus_reset(1);
        using (var bus = VxSmbusClient.TryOpen())
        {
            Assert.Empty(EneDram.Scan(bus));
        }
        // A reset with 0 removes the driver, so opening the bus gives null rather than an empty
        // client.
        Stubs.stub_smbus_reset(0);
        Assert.Null(VxSmbusClient.TryOpen());
    }
}
