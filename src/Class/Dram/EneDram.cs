/*
 * Finds ENE lighting controllers on the memory modules and drives them by register reads and
 * writes over the shared bus client. Scan holds the bus lock while it first moves controllers off
 * the spare address and then probes each address, keeping those that return a readable name. Scan,
 * SetDirectColor, ReadState and SetEffect each hold the lock for their whole run of register
 * accesses, and the private helpers assume the caller already holds it. Each access selects a
 * 16-bit register with a word write and then reads or writes one byte, so the selected register is
 * state carried between consecutive bus calls.
 */
using System.Text;

namespace VelocityX.Class.Dram;

/// <summary>ENE DRAM RGB controllers at 0x70-0x77, handled over the SMBus client.
/// Controllers whose name starts with AUDA0-E6K5 use the v2 colour registers.</summary>
public sealed class EneDram
{
    // v1 namespaces
    private const ushort RegName = 0x1000;
    private const ushort RegConfig = 0x1C00;
    private const ushort RegColorsDirect = 0x8000;
    private const ushort RegColorsEffect = 0x8010;
    private const ushort RegDirect = 0x8020;
    private const ushort RegMode = 0x8021;
    private const ushort RegSpeed = 0x8022;
    private const ushort RegDirection = 0x8023;
    private const ushort RegApply = 0x80A0;

    // v2 extension: slot to address remap
    private const ushort RegSlotIndex = 0x80F8;
    private const ushort RegI2cAddress = 0x80F9;

    private readonly VxSmbusClient _bus;
    /// <summary>
    /// Set by TryIdentify from the name; it switches both colour banks through ColorsDirect and
    /// ColorsEffect.
    /// </summary>
    private bool _v2;

    public byte Address { get; }
    public string Name { get; private set; } = "";
    /// <summary>
    /// Stays at 8 unless the controller reports a count from 1 to 32; it sizes every colour buffer
    /// and the number of LEDs ReadState reads.
    /// </summary>
    public int LedCount { get; private set; } = 8;

    /// <summary>
    /// Private, so usable instances come from Scan; AssignAddresses also builds short-lived ones
    /// only to probe an address.
    /// </summary>
    private EneDram(VxSmbusClient bus, byte addr)
    {
        _bus = bus;
        Address = addr;
    }

    /// <summary>
    /// Moves controllers that answer at the spare address 0x77 to their slot's address
    /// (0x70 + slot), then enumerates the controllers at 0x70-0x77.
    /// </summary>
    public static List<EneDram> Scan(VxSmbusClient bus)
    {
        var found = new List<EneDram>();
        // A lock timeout returns an empty list, which the caller cannot tell apart from finding no
        // controllers.
        if (!bus.Lock(2000))
        {
            return found;
        }

        try
        {
            // Runs before the probe loop so moved controllers are found at their new address; a
            // controller still at 0x77 is picked up by the last pass.
            AssignAddresses(bus);
            for (byte a = 0x70; a <= 0x77; a++)
            {
                var d = new EneDram(bus, a);
                if (d.TryIdentify())
                {
                    found.Add(d);
                }
            }
        }
        finally
        {
            bus.Unlock();
        }

        return found;
    }

    /// <summary>
    /// Moves at most one controller per pass and checks slots 0 to 6 only, as 0x77 is itself the
    /// spare. Example: slot 2, with a module answering at 0x52 and nothing at 0x72, is given 0x72,
    /// written as 0xE4 because the address goes in shifted left one bit.
    /// </summary>
    private static void AssignAddresses(VxSmbusClient bus)
    {
        for (byte slot = 0; slot < 7; slot++)
        {
            if (!new EneDram(bus, 0x77).TryIdentify())
            {
                return; // no controller left at the spare address
            }

            var target = (byte)(0x70 + slot);
            // A failed read at 0x50 + slot is taken as an empty slot; a controller already at the
            // target means that slot is done.
            if (!bus.ReadByteData((byte)(0x50 + slot), 0, out _) || new EneDram(bus, target).TryIdentify())
            {
                continue; // slot empty, or already assigned
            }

            var spare = new EneDram(bus, 0x77);
            // The address is written only if the slot index was accepted.
            if (spare.WriteReg(RegSlotIndex, slot))
            {
                spare.WriteReg(RegI2cAddress, (byte)(target << 1));
            }
        }
    }

    /// <summary>
    /// A failed read, a byte outside printable ASCII or a name under three characters rejects the
    /// address, so noise from an empty address is not taken for a controller.
    /// </summary>
    private bool TryIdentify()
    {
        var sb = new StringBuilder();
        for (ushort i = 0; i < 16; i++)
        {
            if (!ReadReg((ushort)(RegName + i), out var b))
            {
                return false;
            }

            if (b == 0) break;
            if (b < 0x20 || b > 0x7E) return false;
            sb.Append((char)b);
        }

        if (sb.Length < 3) return false;
        Name = sb.ToString();
        _v2 = Name.StartsWith("AUDA0-E6K5");

        // An unreadable or out-of-range count leaves LedCount unchanged instead of failing
        // identification.
        if (ReadReg(RegConfig + 2, out var leds) && leds is >= 1 and <= 32)
        {
            LedCount = leds;
        }

        return true;
    }

    /// <summary>
    /// Swaps the register's bytes and writes them as a word to command 0x00: 0x8021 becomes 0x2180;
    /// the cast keeps the low 16 bits.
    /// </summary>
    private bool SelectReg(ushort reg) => _bus.WriteWordData(Address, 0x00, (ushort)((reg << 8) | (reg >> 8)));

    private bool ReadReg(ushort reg, out byte value)
    {
        value = 0;
        return SelectReg(reg) && _bus.ReadByteData(Address, 0x81, out value);
    }

    private bool WriteReg(ushort reg, byte value) => SelectReg(reg) && _bus.WriteByteData(Address, 0x01, value);

    /// <summary>Selects the register once, then writes the block in chunks of at most 30 bytes.</summary>
    private bool WriteBlock(ushort reg, byte[] data)
    {
        if (!SelectReg(reg))
        {
            return false;
        }

        // Example: 32 LEDs give 96 bytes, sent as 30, 30, 30 and 6 after a single select; a failed
        // chunk stops the write with earlier chunks already sent.
        for (var i = 0; i < data.Length; i += 30)
        {
            int n = Math.Min(30, data.Length - i);
            if (!_bus.WriteBlockData(Address, 0x03, data.AsSpan(i, n)))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Colours repeat by LED index modulo the list size: three colours on eight LEDs give
    /// A,B,C,A,B,C,A,B. An empty list would divide by zero, which SetEffect rules out first.
    /// </summary>
    private byte[] PackColors(IReadOnlyList<(byte R, byte G, byte B)> colors)
    {
        var buf = new byte[LedCount * 3];
        for (var i = 0; i < LedCount; i++)
        {
            var c = colors[i % colors.Count];
            // The controller takes each LED's colour in R,B,G order.
            buf[i * 3] = c.R;
            buf[i * 3 + 1] = c.B;
            buf[i * 3 + 2] = c.G;
        }

        return buf;
    }

    private byte[] PackColors(byte r, byte g, byte b)
        => PackColors([(r, g, b)]);

    /// <summary>
    /// Only the colour banks move for v2 controllers; mode, speed, direction and apply registers
    /// are shared.
    /// </summary>
    private ushort ColorsDirect => _v2 ? (ushort)0x8100 : RegColorsDirect;
    private ushort ColorsEffect => _v2 ? (ushort)0x8160 : RegColorsEffect;

    public bool SetDirectColor(byte r, byte g, byte b)
    {
        if (!_bus.Lock(2000))
        {
            return false;
        }

        try
        {
            // The chain stops at the first failed write and leaves the earlier writes in place.
            return WriteReg(RegMode, (byte)EneMode.Static)
                   && WriteReg(RegDirect, 1)
                   && WriteBlock(ColorsDirect, PackColors(r, g, b))
                   && WriteReg(RegApply, 0x01);
        }
        finally
        {
            _bus.Unlock();
        }
    }

    /// <summary>Mode, speed, direction and the per-LED colours. Null when a read fails or the
    /// mode is not a known one.</summary>
    public State? ReadState()
    {
        if (!_bus.Lock(2000))
        {
            return null;
        }

        try
        {
            if (!ReadReg(RegMode, out var mode)
                || !ReadReg(RegSpeed, out var speed)
                || !ReadReg(RegDirection, out var direction))
            {
                return null;
            }

            // Accepts modes 0 to 13 and 255 only, so the cast to EneMode below always names a
            // member.
            if (mode > (byte)EneMode.StarryNight && mode != (byte)EneMode.Default)
            {
                return null;
            }

            // One register per colour byte: eight LEDs cost 24 reads, each a select plus a read.
            var colors = new (byte R, byte G, byte B)[LedCount];
            for (var i = 0; i < LedCount; i++)
            {
                var reg = (ushort)(ColorsEffect + i * 3);
                if (!ReadReg(reg, out var r) || !ReadReg((ushort)(reg + 1), out var b) || !ReadReg((ushort)(reg + 2), out var g))
                {
                    return null;
                }

                colors[i] = (r, g, b); // stored as R,B,G
            }

            // Maps the register back to 0-4: a value of 1 gives 3, anything above 4 gives 0. Only
            // a direction of exactly 1 counts as reverse.
            return new State((EneMode)mode, 4 - Math.Min((int)speed, 4), direction == 1, colors);
        }
        finally
        {
            _bus.Unlock();
        }
    }

    /// <param name="speed">0 - 4; the register counts inversely.</param>
    public bool SetEffect(EneMode mode, byte r, byte g, byte b, int speed = 2, bool reverse = false)
        => SetEffect(mode, [(r, g, b)], speed, reverse);

    /// <param name="colors">Colours cycled across the LEDs.</param>
    public bool SetEffect(EneMode mode, IReadOnlyList<(byte R, byte G, byte B)> colors, int speed = 2, bool reverse = false)
    {
        // Checked before the lock is taken, and protects PackColors from a zero divisor.
        if (colors.Count == 0 || !_bus.Lock(2000))
        {
            return false;
        }

        try
        {
            // the register counts speed inversely
            var speedReg = (byte)(4 - Math.Clamp(speed, 0, 4));
            // Direct mode is cleared first, and the colours go to the effect bank rather than the
            // direct one.
            return WriteReg(RegDirect, 0)
                   && WriteReg(RegMode, (byte)mode)
                   && WriteReg(RegSpeed, speedReg)
                   && WriteReg(RegDirection, (byte)(reverse ? 1 : 0))
                   && WriteBlock(ColorsEffect, PackColors(colors))
                   && WriteReg(RegApply, 0x01);
        }
        finally
        {
            _bus.Unlock();
        }
    }

    /// <summary>
    /// Colors is in R,G,B order, already reordered from the controller's R,B,G storage; Speed uses
    /// SetEffect's 0-4 scale.
    /// </summary>
    public readonly record struct State(EneMode Mode, int Speed, bool Reverse, (byte R, byte G, byte B)[] Colors);
}
