/*
 * Feeds hand-built NVMe Identify Controller and SMART log buffers to DiskInfoHelper's parsers and
 * checks the readable strings they return, plus the raw hex form returned when the second argument
 * is true. A third test copies one drive-layout partition entry into unmanaged memory and reads it
 * back through the PARTITION_INFORMATION_EX declaration to check its field offsets.
 */
using System.Runtime.InteropServices;
using System.Text;
using VelocityX.Class;
using Xunit;

namespace VelocityX.Tests;

public class DiskInfoHelperTests
{
    /// <summary>
    /// Writes the ASCII text at the given offset without padding, so the rest of the field stays
    /// zero.
    /// </summary>
    static void Put(byte[] buffer, int offset, string text) => Encoding.ASCII.GetBytes(text).CopyTo(buffer, offset);

    [Fact]
    public void IdentifyBufferGivesModelSerialFirmwareAndVersion()
    {
        var id = new byte[4096];
        id[0] = 0x4B; id[1] = 0x15;                 // PCI vendor 0x154B
        Put(id, 4, "SN0001");
        Put(id, 24, "VX NVMe 2TB");
        Put(id, 64, "FW1.2");
        id[80] = 0x00; id[81] = 0x04; id[82] = 0x01; // version 1.4.0
        id[266] = 0x5D; id[267] = 0x01;             // 349 K warning threshold
        id[332] = 9; id[352] = 5;                   // HMB descriptor entry size, persistent event log size

        var drive = DiskInfoHelper.ParseDriveIDdata(id, false);

        // The bytes 0x4B, 0x15 read little-endian give 0x154B, which is 5451, so the vendor ID is
        // expected in decimal.
        Assert.Equal("5451", drive.PciVendorId);
        Assert.Equal("SN0001", drive.SerialNumber);
        Assert.Equal("VX NVMe 2TB", drive.ModelNumber);
        Assert.Equal("FW1.2", drive.FirmwareRevision);
        Assert.Equal("1.4.0", drive.Version);
        // Kelvin is converted to Celsius: 349 − 273 = 76.
        Assert.Equal("76", drive.WarningCompositeTemperatureThreshold);
        Assert.Equal("5 x64 KB", drive.PersistentEventLogSize);
        // In raw form the 20-byte serial field comes back as the hex of every byte: the six ASCII
        // bytes give 534E30303031 and the 14 zero bytes add 28 zeros.
        Assert.Equal("534E30303031" + new string('0', 28), DiskInfoHelper.ParseDriveIDdata(id, true).SerialNumber);
    }

    [Fact]
    public void SmartBufferGivesTemperatureAndCounters()
    {
        var log = new byte[512];
        log[0] = 0x0A;                  // critical warning bits 1 and 3
        log[1] = 0x41; log[2] = 0x01;   // 321 K
        log[3] = 100;                   // available spare
        log[5] = 3;                     // percentage used
        log[128] = 0x10; log[129] = 0x27; // 10000 power-on hours
        log[112] = 42;                  // power cycles

        var smart = DiskInfoHelper.ParseSMARTInfoData(log, false);

        Assert.Equal("0000000A", smart.CriticalWarning); // in hex, as the SSD info page reads it
        // 321 K − 273 gives 48 °C; the raw call at the end instead keeps 0x141 as eight hex
        // digits.
        Assert.Equal("48", smart.Temperature);
        Assert.Equal("100", smart.AvailableSpare);
        Assert.Equal("3", smart.PercentageUsed);
        Assert.Equal("10000", smart.PowerOnHours);
        Assert.Equal("42", smart.PowerCycles);
        // A sensor left at zero is expected as an empty string rather than as a converted
        // temperature.
        Assert.Equal("", smart.TemperatureSensor1);
        Assert.Equal("00000141", DiskInfoHelper.ParseSMARTInfoData(log, true).Temperature);
    }

    [Fact]
    public void PartitionEntryReadsOneByteFlagsAndMbrFields()
    {
        // One 144-byte entry as IOCTL_DISK_GET_DRIVE_LAYOUT_EX lays it out (MBR style).
        var entry = new byte[144];
        entry[29] = 1;                                  // IsServicePartition
        entry[32] = 0x07;                               // NTFS
        entry[33] = 1; entry[34] = 1;                   // BootIndicator, RecognizedPartition
        BitConverter.GetBytes(2048u).CopyTo(entry, 36); // HiddenSectors
        var id = Guid.NewGuid();
        id.ToByteArray().CopyTo(entry, 40);             // PartitionId

        var ptr = Marshal.AllocHGlobal(entry.Length);
        Marshal.Copy(entry, 0, ptr, entry.Length);
        // PtrToStructure applies the declared layout, so each byte written above has to land on
        // its matching field.
        var partition = Marshal.PtrToStructure<DiskInfoHelper.PARTITION_INFORMATION_EX>(ptr);
        Marshal.FreeHGlobal(ptr);

        Assert.Equal(144, Marshal.SizeOf<DiskInfoHelper.PARTITION_INFORMATION_EX>());
        // Byte 28 stays zero, so a false RewritePartition beside a true IsServicePartition at byte
        // 29 shows that each of these flags takes one byte.
        Assert.False(partition.RewritePartition);
        Assert.True(partition.IsServicePartition);
        Assert.Equal(DiskInfoHelper.PARTITION_TYPE.NTFS, partition.Mbr.PartitionType);
        Assert.True(partition.Mbr.BootIndicator);
        Assert.Equal(2048u, partition.Mbr.HiddenSectors);
        Assert.Equal(id, partition.Mbr.PartitionId);
    }
}
