/*
 * Wraps a kernel driver's device in SMBus transactions issued through DeviceIoControl. TryOpen
 * opens the device and reads its info; each transfer then fills one fixed-layout buffer that the
 * driver reads and rewrites in place. A named global mutex, taken with Lock and released with
 * Unlock, lets callers hold the bus across several transactions; the transfer methods never take
 * it themselves.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace VelocityX.Class.Dram;

/// <summary>
/// Client of the IOCTL interface exposed by the VxSmbus driver. Access is serialized behind the
/// global SMBus mutex shared with other tools.
/// </summary>
public sealed class VxSmbusClient : IDisposable
{
    private const uint IOCTL_GET_INFO = 0x8F00E000; // version, I/O base, PCI IDs
    private const uint IOCTL_TRANSFER = 0x8F00E004;

    private const byte ProtoByteData = 2;
    private const byte ProtoWordData = 3;
    private const byte ProtoBlockData = 4;

    /// <summary>
    /// Packed so the fields sit back to back, 12 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct Info
    {
        public uint Version;
        public uint IoBase;
        public ushort Vendor;
        public ushort Device;
    }

    /// <summary>
    /// Five header bytes then 32 data bytes, 37 in all; the same buffer carries the request in and
    /// the result out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private unsafe struct Transfer
    {
        public byte Address;
        public byte Protocol;
        public byte Read;
        public byte Command;
        public byte Length;
        public fixed byte Data[32];
    }

    private readonly SafeFileHandle? _h;
    private readonly Mutex _bus;

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern SafeFileHandle CreateFile(string name, uint access, uint share, nint sa, uint disp, uint flags, nint tmpl);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static unsafe extern bool DeviceIoControl(SafeFileHandle h, uint code, void* inBuf, int inSize, void* outBuf, int outSize, out int returned, nint ov);

    /// <summary>Win32 error of the last failed transfer.</summary>
    public int LastError { get; private set; }

    public uint IoBase { get; }
    public ushort PciVendor { get; }
    public ushort PciDevice { get; }

    private VxSmbusClient(SafeFileHandle h, Info info)
    {
        _h = h;
        IoBase = info.IoBase;
        PciVendor = info.Vendor;
        PciDevice = info.Device;
        // Named in the Global namespace, so every process opening that name shares it; creating it
        // does not take ownership.
        _bus = new Mutex(false, @"Global\Access_SMBUS.HTP.Method");
    }

    /// <summary>Opens the driver and reads its info; null when either fails.</summary>
    public static unsafe VxSmbusClient? TryOpen()
    {
        var h = CreateFile(@"\\.\VxSmbus", 0xC0000000, 0, 0, 3, 0, 0);
        if (h.IsInvalid)
        {
            h.Dispose();
            return null;
        }

        Info info = default;
        // No input buffer; the 12-byte Info is the output.
        if (!DeviceIoControl(h, IOCTL_GET_INFO, null, 0, &info, sizeof(Info), out _, 0))
        {
            h.Dispose();
            return null;
        }

        return new VxSmbusClient(h, info);
    }

    /// <summary>Takes the system-wide SMBus mutex so other tools cannot interleave.</summary>
    public bool Lock(int timeoutMs = 2000)
    {
        try
        {
            // False on timeout. Mutex ownership is per thread, so Unlock must run on the thread
            // that locked.
            return _bus.WaitOne(timeoutMs);
        }
        catch (AbandonedMutexException)
        {
            return true; // prior owner died; the mutex is now held by this thread
        }
    }

    public void Unlock()
    {
        // Errors are swallowed, so an extra Unlock does nothing; the mutex is recursive, so each
        // successful Lock needs its own Unlock.
        try
        {
            _bus.ReleaseMutex();
        }
        catch
        {
            // not owned by this thread
        }
    }

    /// <summary>
    /// Copies the struct to a local so its address can serve as both input and output buffer, then
    /// copies the result back. LastError is set only on failure and is not cleared by a later
    /// success.
    /// </summary>
    private unsafe bool Do(ref Transfer t)
    {
        var tmp = t;
        var ok = DeviceIoControl(_h!, IOCTL_TRANSFER, &tmp, sizeof(Transfer), &tmp, sizeof(Transfer), out _, 0);
        t = tmp;
        if (!ok)
        {
            LastError = Marshal.GetLastWin32Error();
        }

        return ok;
    }

    public unsafe bool ReadByteData(byte addr, byte cmd, out byte value)
    {
        Transfer t = new()
        {
            Address = addr,
            Protocol = ProtoByteData,
            Read = 1,
            Command = cmd,
        };

        var ok = Do(ref t);
        // Data[0] is returned even when the call fails, so callers must check the result before
        // using value.
        value = t.Data[0];
        return ok;
    }

    public unsafe bool WriteByteData(byte addr, byte cmd, byte value)
    {
        Transfer t = new()
        {
            Address = addr,
            Protocol = ProtoByteData,
            Read = 0,
            Command = cmd,
        };
        t.Data[0] = value;

        return Do(ref t);
    }

    public unsafe bool WriteWordData(byte addr, byte cmd, ushort value)
    {
        Transfer t = new()
        {
            Address = addr,
            Protocol = ProtoWordData,
            Read = 0,
            Command = cmd,
        };
        t.Data[0] = (byte)value;
        t.Data[1] = (byte)(value >> 8);

        return Do(ref t);
    }

    public unsafe bool WriteBlockData(byte addr, byte cmd, ReadOnlySpan<byte> data)
    {
        Transfer t = new()
        {
            Address = addr,
            Protocol = ProtoBlockData,
            Read = 0,
            Command = cmd,
            Length = (byte)data.Length,
        };
        for (var i = 0; i < data.Length; i++)
        {
            t.Data[i] = data[i];
        }

        return Do(ref t);
    }

    public void Dispose()
    {
        // Does not release a lock still held.
        _h?.Dispose();
        _bus.Dispose();
    }
}
