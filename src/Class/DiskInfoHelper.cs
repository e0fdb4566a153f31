/*
 * Enumerates the physical disks on Windows by opening \\.\PhysicalDriveN handles and sending
 * DeviceIoControl queries, then packages what it learns into DriveInfo objects. For each handle
 * that opens, Drives reads the storage descriptor and the geometry. When geometry succeeds it also
 * reads the partition layout, and GetDriveVolumeDetailByGUID matches the GUID of each GPT or used
 * MBR partition against the mounted volume roots to attach a drive letter and size figures. It
 * then asks for NVMe Identify Controller data (GetIDBuffer) and the NVMe health log page
 * (GetSMARTBuffer). ParseDriveIDdata and ParseSMARTInfoData turn those raw byte tables into
 * display strings through shared byte-extraction helpers. The nested structs and enums mirror
 * native layouts, so their field order, widths and implicit numbering must stay as they are for
 * marshaling to line up.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace VelocityX.Class
{
    /// <summary>
    /// Holds no instance state: Drives is the only instance method and builds every result in
    /// locals, and the remaining members are static or constant, so one shared instance and a fresh
    /// instance per call behave the same.
    /// </summary>
    internal class DiskInfoHelper
    {
        private const uint MAX_NUMBER_OF_DRIVES = 64;
        /// <summary>
        /// Control codes passed as dwIoControlCode to DeviceIoControl; each selects which structure
        /// the disk driver writes into the output buffer, so the buffer passed alongside must be
        /// sized for that structure.
        /// </summary>
        private const uint IOCTL_DISK_GET_DRIVE_GEOMETRY_EX = 0x000700a0;
        private const uint IOCTL_DISK_GET_DRIVE_LAYOUT_EX = 0x00070050;
        private const uint IOCTL_STORAGE_QUERY_PROPERTY = 0x002d1400;
        private const uint IOCTL_DISK_GET_PARTITION_INFO_EX = 0x00070048;
        private const uint IOCTL_DISK_CREATE_DISK = 0x0007c058;
        private const uint IOCTL_DISK_GET_LENGTH_INFO = 0x0007405c;

        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_MORE_DATA = 234;

        /// <summary>
        /// Access rights for CreateFile's dwDesiredAccess; Drives asks for GenericAll, so a disk
        /// that cannot be opened with full rights, for instance when the process lacks them, yields
        /// an invalid handle and is skipped.
        /// </summary>
        [Flags]
        public enum EFileAccess : uint
        {
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
            GenericExecute = 0x20000000,
            GenericAll = 0x10000000,
        }

        /// <summary>
        /// Flags for CreateFile's dwFlagsAndAttributes; the high values change how the handle
        /// behaves rather than describing a file attribute, and they can be OR-ed together with the
        /// low attribute bits.
        /// </summary>
        [Flags]
        public enum EFileAttributes : uint
        {
            Readonly = 0x00000001,
            Hidden = 0x00000002,
            System = 0x00000004,
            Directory = 0x00000010,
            Archive = 0x00000020,
            Device = 0x00000040,
            Normal = 0x00000080,
            Temporary = 0x00000100,
            SparseFile = 0x00000200,
            ReparsePoint = 0x00000400,
            Compressed = 0x00000800,
            Offline = 0x00001000,
            NotContentIndexed = 0x00002000,
            Encrypted = 0x00004000,
            Write_Through = 0x80000000,
            Overlapped = 0x40000000,
            NoBuffering = 0x20000000,
            RandomAccess = 0x10000000,
            SequentialScan = 0x08000000,
            DeleteOnClose = 0x04000000,
            BackupSemantics = 0x02000000,
            PosixSemantics = 0x01000000,
            OpenReparsePoint = 0x00200000,
            OpenNoRecall = 0x00100000,
            FirstPipeInstance = 0x00080000
        }

        /// <summary>
        /// Sharing mode for CreateFile; ReadWrite opens the disk without demanding exclusive use,
        /// so volumes already mounted from it do not block the open.
        /// </summary>
        [Flags]
        public enum EFileShare : uint
        {
            None = 0x00000000,
            Read = 0x00000001,
            Write = 0x00000002,
            Delete = 0x00000004,
            ReadWrite = Read | Write,
            All = Read | Write | Delete
        }

        /// <summary>
        /// Disposition values are alternatives passed one at a time; Drives passes OpenExisting so
        /// that a drive number with no disk fails the open instead of creating anything.
        /// </summary>
        [System.FlagsAttribute]
        public enum ECreationDisposition : uint
        {
            New = 0x00000001,
            CreateAlways = 0x00000002,
            OpenExisting = 0x00000003,
            OpenAlways = 0x00000004,
            TruncateExisting = 0x00000005
        }

        //CreateFile function is used to create or open a file or other handles such as console, directory, disk, communications resource, socket, etc.
        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa363858(v=vs.85).aspx. 
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string lpFileName, EFileAccess dwDesiredAccess,
          EFileShare dwShareMode, IntPtr lpSecurityAttributes, ECreationDisposition dwCreationDisposition, EFileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);


        //DeviceIoControl function sends a control code directly to a specified device driver, causing the corresponding device to perform the corresponding operation.
        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa363216(v=vs.85).aspx
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, IntPtr lpInBuffer,
           int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);


        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa364996(v=vs.85).aspx
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetVolumeNameForVolumeMountPointW([In] string lpszVolumeMountPoint,
          [Out] StringBuilder lpszVolumeName, uint cchBufferLength);



        /// <summary>
        /// Probes drive numbers 0 through 127 and returns one DriveInfo per number whose handle
        /// opens, in ascending order; a gap in the numbering does not stop the scan. A drive joins
        /// the list once its descriptor and geometry step has run, whether or not those queries
        /// succeeded, and the later ID and SMART steps still fill the same object because DriveInfo
        /// is a reference type. A query that returns false leaves its fields at their defaults
        /// rather than ending the scan.
        /// </summary>
        public List<DriveInfo> Drives()
        {
            // Result list; it comes back empty when no drive number opens.
            List<DriveInfo> d = new List<DriveInfo>();
            for (uint i = 0; i < 128; i++)
            {
                // Descriptor, DriveID and SmartInfo start as empty objects so callers can
                // dereference them even when the matching query fails; DiskGeometryEx and
                // DriveLayout are struct fields and start zeroed.
                DriveInfo drive = new()
                {
                    DriveNumber = i,
                    Descriptor = new StorageDeviceDescriptor(),
                    DriveID = new DriveID(),
                    SmartInfo = new SmartInfo()
                };
                // Win32 device path for physical disk i, e.g. i = 2 gives \\.\PhysicalDrive2; it
                // is the name CreateFile opens and is kept on the result for display.
                drive.DeviceID = string.Format(@"\\.\PhysicalDrive{0}", i);

                // open a handle to the physical drive, if we can
                SafeFileHandle driveHandle = CreateFile(drive.DeviceID, EFileAccess.GenericAll, EFileShare.ReadWrite, IntPtr.Zero,
                  ECreationDisposition.OpenExisting, EFileAttributes.Readonly, IntPtr.Zero);
                // An invalid handle means the number has no disk or cannot be opened; nothing is
                // added for it and no unmanaged memory is allocated.
                if (!driveHandle.IsInvalid)
                {
                    // Every unmanaged buffer starts as IntPtr.Zero so the finally block can tell
                    // which ones were actually allocated and free only those, wherever an
                    // exception stops the sequence.
                    IntPtr propInPtr = IntPtr.Zero;
                    IntPtr queryOutPtr = IntPtr.Zero;
                    IntPtr geoOutPtr = IntPtr.Zero;
                    IntPtr queryDriveLayOutOutPtr = IntPtr.Zero;

                    // Everything from here runs inside try so the finally can release the buffers
                    // and close the handle even if marshaling or the volume lookup throws; the ID
                    // and SMART steps additionally catch their own exceptions so they cannot cut
                    // the scan short.
                    try
                    {
                        //Get Description
                        {
                            //Set the input fields for the input buffer:
                            STORAGE_PROPERTY_QUERY query = new()
                            {
                                //Specifies that the device descriptor should be returned.
                                PropertyId = (int)STORAGE_PROPERTY_ID.StorageDeviceProperty,

                                //Specifies that the device descriptor should be returned.
                                QueryType = (int)STORAGE_QUERY_TYPE.PropertyStandardQuery,

                                //This value is not used for a query of type PropertyExistsQuery.
                                AdditionalParameters = new byte[1],
                            };

                            // The input size comes from the marshaled layout of
                            // STORAGE_PROPERTY_QUERY, two ints plus the one-byte
                            // AdditionalParameters array, and it must equal what StructureToPtr
                            // writes into the block.
                            int sizeInput = Marshal.SizeOf<STORAGE_PROPERTY_QUERY>(query);
                            propInPtr = Marshal.AllocHGlobal(sizeInput);

                            // fDeleteOld is false because the freshly allocated block holds no
                            // earlier marshaled structure whose contents would need releasing.
                            Marshal.StructureToPtr(query, propInPtr, false);


                            // The output buffer is exactly the managed descriptor size, including
                            // its 512-byte RawDeviceProperties tail; the vendor, product, revision
                            // and serial strings are then read from inside this same block by
                            // offset.
                            int sizeOutput = Marshal.SizeOf(typeof(STORAGE_DEVICE_DESCRIPTOR));
                            queryOutPtr = Marshal.AllocHGlobal(sizeOutput);

                            // Query and descriptor buffers go to the same drive handle; on false
                            // the descriptor fields stay at their defaults and the method carries
                            // on to the geometry step.
                            bool flag = DeviceIoControl(driveHandle, IOCTL_STORAGE_QUERY_PROPERTY, propInPtr, sizeInput,
                              queryOutPtr, sizeOutput, out uint retSize, IntPtr.Zero);
                            if (flag)
                            {
                                // Only the fixed fields are copied into the managed descriptor;
                                // the strings are read from the unmanaged buffer because their
                                // offsets count from its start, not from any managed field.
                                STORAGE_DEVICE_DESCRIPTOR devDescriptor = Marshal.PtrToStructure<STORAGE_DEVICE_DESCRIPTOR>(queryOutPtr);

                                drive.Descriptor.Version = devDescriptor.Version;
                                drive.Descriptor.Size = devDescriptor.Size;
                                drive.Descriptor.DeviceType = devDescriptor.DeviceType;
                                drive.Descriptor.DeviceTypeModifier = devDescriptor.DeviceTypeModifier;
                                drive.Descriptor.RemovableMedia = devDescriptor.RemovableMedia;
                                drive.Descriptor.CommandQueueing = devDescriptor.CommandQueueing;
                                drive.Descriptor.BusType = devDescriptor.BusType;
                                drive.Descriptor.RawPropertiesLength = devDescriptor.RawPropertiesLength;


                                // An offset of zero means the device reported no such string, so
                                // the property stays null; GetStringFromBufferUsingOffset applies
                                // the same zero check on its own.
                                if (devDescriptor.VendorIdOffset != 0)
                                {
                                    drive.Descriptor.VendorId = GetStringFromBufferUsingOffset(queryOutPtr, devDescriptor.VendorIdOffset);
                                }
                                if (devDescriptor.ProductIdOffset != 0)
                                {
                                    drive.Descriptor.ProductId = GetStringFromBufferUsingOffset(queryOutPtr, devDescriptor.ProductIdOffset);
                                }
                                if (devDescriptor.ProductRevisionOffset != 0)
                                {
                                    drive.Descriptor.ProductRevision = GetStringFromBufferUsingOffset(queryOutPtr, devDescriptor.ProductRevisionOffset);
                                }
                                if (devDescriptor.SerialNumberOffset != 0)
                                {
                                    drive.Descriptor.SerialNumber = GetStringFromBufferUsingOffset(queryOutPtr, devDescriptor.SerialNumberOffset);
                                }
                            }
                        }



                        // Get drive geometry
                        {
                            // DISK_GEOMETRY_EX ends in a one-byte Data placeholder, so this buffer
                            // covers Geometry, DiskSize and that single byte.
                            int sizeOutput = Marshal.SizeOf(typeof(DISK_GEOMETRY_EX));
                            geoOutPtr = Marshal.AllocHGlobal(sizeOutput);
                            // The geometry query takes no input buffer, hence IntPtr.Zero with a
                            // length of 0.
                            bool flagGo = DeviceIoControl(driveHandle, IOCTL_DISK_GET_DRIVE_GEOMETRY_EX, IntPtr.Zero, 0, geoOutPtr,
                              sizeOutput, out uint res, IntPtr.Zero);
                            // The layout is read only after geometry succeeds. If geometry fails,
                            // DiskGeometryEx stays zeroed, DriveLayout keeps its default and
                            // Partitions stays empty.
                            if (flagGo)
                            {
                                // DiskSize from this structure is what DriveInfo.ToString formats,
                                // so a drive whose geometry call fails prints as 0.00 Bytes.
                                DISK_GEOMETRY_EX diskGeometryEx = Marshal.PtrToStructure<DISK_GEOMETRY_EX>(geoOutPtr);
                                drive.DiskGeometryEx = diskGeometryEx;


                                // Get DriveLayOut
                                {
                                    int sizeLayOutStruct = Marshal.SizeOf(typeof(DRIVE_LAYOUT_INFORMATION_EX));
                                    int sizePartition = Marshal.SizeOf(typeof(PARTITION_INFORMATION_EX));
                                    // Room for the layout header plus 128 partition entries;
                                    // because DRIVE_LAYOUT_INFORMATION_EX already embeds one
                                    // PARTITION_INFORMATION_EX as PartitionEntry, the block holds
                                    // the header fields followed by 129 entry-sized slots.
                                    int dataSizeOutPut = sizeLayOutStruct + (sizePartition * 128);
                                    queryDriveLayOutOutPtr = Marshal.AllocHGlobal(dataSizeOutPut);
                                    // When this call returns false, for whatever reason,
                                    // DriveLayout stays zeroed and Partitions stays empty, but the
                                    // drive is still added below.
                                    bool flagDriveLayOut = DeviceIoControl(driveHandle, IOCTL_DISK_GET_DRIVE_LAYOUT_EX, IntPtr.Zero, 0, queryDriveLayOutOutPtr,
                                      dataSizeOutPut, out uint ret, IntPtr.Zero);
                                    if (flagDriveLayOut)
                                    {

                                        //Top Level Struct
                                        DRIVE_LAYOUT_INFORMATION_EX driveLayout = Marshal.PtrToStructure<DRIVE_LAYOUT_INFORMATION_EX>(queryDriveLayOutOutPtr);


                                        // DriveLayout is a struct, so this stores a copy; later
                                        // changes to drive.DriveLayout.PartitionCount do not touch
                                        // the local driveLayout whose PartitionCount bounds the
                                        // loop below.
                                        drive.DriveLayout = driveLayout;




                                        // Address of the first entry of the native array: buffer
                                        // start plus the managed offset of PartitionEntry, which
                                        // has to coincide with the native offset of the array for
                                        // the entry reads to line up.
                                        IntPtr startAddress = new((long)(queryDriveLayOutOutPtr) + (long)Marshal.OffsetOf(typeof(DRIVE_LAYOUT_INFORMATION_EX), nameof(DRIVE_LAYOUT_INFORMATION_EX.PartitionEntry)));
                                        // Visits every entry the driver reported, including empty
                                        // MBR slots; entry k is read at startAddress + k *
                                        // SizeOf(PARTITION_INFORMATION_EX), so k = 2 reads two
                                        // entry sizes past the first.
                                        for (uint partitionCountIndex = 0; partitionCountIndex < driveLayout.PartitionCount; partitionCountIndex++)
                                        {

                                            PARTITION_INFORMATION_EX partitionInformation = Marshal.PtrToStructure<PARTITION_INFORMATION_EX>(
                                              new IntPtr(startAddress.ToInt64() + (partitionCountIndex * Marshal.SizeOf(typeof(PARTITION_INFORMATION_EX)))));


                                            // GPT entries are always recorded, even when no
                                            // mounted volume matches, in which case letter and
                                            // format stay empty and the sizes zero; entries of any
                                            // style other than GPT or MBR are skipped without
                                            // changing the count.
                                            if (partitionInformation.PartitionStyle == PARTITION_STYLE.GPT)
                                            {
                                                // The GPT partition GUID is compared with each
                                                // volume GUID found on the logical drive roots; all
                                                // outputs come back empty, false or zero when none
                                                // matches.
                                                GetDriveVolumeDetailByGUID(partitionInformation.Gpt.PartitionId, out string thedriveLetter,
                                                  out string driveFormat, out bool driveIsReady, out long AvailableFreeSpace, out long TotalFreeSpace, out long TotalSize);

                                                // Partition keeps the whole native entry, union
                                                // included, so callers can still read raw fields
                                                // such as StartingOffset or the GPT attributes.
                                                PartitionInfo partitionInfo = new()
                                                {
                                                    Partition = partitionInformation,
                                                    DriveLetter = thedriveLetter.Replace(@"\", null),
                                                    PartitionTypeToString = GetPartitionTypeToString(partitionInformation.Gpt.PartitionType),
                                                    DriveFormat = driveFormat,
                                                    DriveIsReady = driveIsReady,
                                                    AvailableFreeSpace = AvailableFreeSpace,
                                                    TotalFreeSpace = TotalFreeSpace,
                                                    TotalSize = TotalSize,

                                                };

                                                drive.Partitions.Add(partitionInfo);
                                            }
                                            else if (partitionInformation.PartitionStyle == PARTITION_STYLE.MBR)
                                            {




                                                // Empty MBR slots are skipped and subtracted from
                                                // the stored PartitionCount, so after the loop
                                                // drive.DriveLayout.PartitionCount counts only the
                                                // used MBR entries; for example, a layout of 4 slots
                                                // with 1 in use ends with PartitionCount 1 and one
                                                // PartitionInfo.
                                                if (partitionInformation.Mbr.PartitionType == PARTITION_TYPE.Unused)
                                                {
                                                    drive.DriveLayout.PartitionCount -= 1;
                                                    continue;
                                                }
                                                else
                                                {
                                                    // MBR entries also carry a PartitionId and go
                                                    // through the same volume lookup;
                                                    // PartitionTypeToString stays empty for them because
                                                    // their type here is a byte code, not a GUID.
                                                    GetDriveVolumeDetailByGUID(partitionInformation.Mbr.PartitionId, out string thedriveLetter,
                                                      out string driveFormat, out bool driveIsReady, out long AvailableFreeSpace, out long TotalFreeSpace, out long TotalSize);

                                                    PartitionInfo partitionInfo = new()
                                                    {
                                                        Partition = partitionInformation,
                                                        DriveLetter = thedriveLetter.Replace(@"\", null),
                                                        DriveFormat = driveFormat,
                                                        DriveIsReady = driveIsReady,
                                                        AvailableFreeSpace = AvailableFreeSpace,
                                                        TotalFreeSpace = TotalFreeSpace,
                                                        TotalSize = TotalSize,
                                                    };
                                                    drive.Partitions.Add(partitionInfo);
                                                }

                                            }



                                        }

                                    }


                                }

                            }

                            // The drive joins the result here, after the layout step and before
                            // the ID and SMART steps, which still update it because the list holds
                            // a reference to the same object.
                            d.Add(drive);


                            //Get IDentification
                            {
                                // Any exception from the Identify query or its parsing is
                                // discarded, so a device that does not answer NVMe requests keeps
                                // its default ID data and the method moves on to SMART.
                                try
                                {
                                    // 4096 bytes matches the length GetIDBuffer requests and
                                    // copies; a shorter array would make its Array.Copy throw, and
                                    // the catch below would swallow that.
                                    byte[] idTable = new byte[4096];
                                    // When DeviceIoControl returns false, GetIDBuffer returns
                                    // false and the empty DriveID set at construction is kept.
                                    bool IDfalg = GetIDBuffer(driveHandle, ref idTable);
                                    if (IDfalg)
                                    {
                                        // IsGetRaw false selects decimal numbers and decoded ASCII
                                        // text for most fields; the bit-field fields are rendered
                                        // in binary either way.
                                        drive.DriveID = ParseDriveIDdata(idTable, false);
                                    }
                                }
                                catch (Exception)
                                {
                                    // do Nothing
                                }
                            }

                            //Get SMART
                            {
                                // Same discard-on-failure pattern as the ID step; a SMART failure
                                // never changes whether the drive is in the list, only whether
                                // SmartInfo gets filled.
                                try
                                {
                                    // 512 bytes is both the log length GetSMARTBuffer requests and
                                    // the amount it copies into this array.
                                    byte[] table = new byte[512];
                                    bool SMARTflag = GetSMARTBuffer(driveHandle, ref table);
                                    if (SMARTflag)
                                    {
                                        // Parsed with the same decimal formatting as the ID data,
                                        // except CriticalWarning, which ParseSMARTInfoData always
                                        // renders in hex.
                                        drive.SmartInfo = ParseSMARTInfoData(table, false);
                                    }
                                }
                                catch (Exception)
                                {
                                    // do Nothing
                                }
                            }
                        }


                    }
                    finally
                    {
                        // Each buffer is freed only if it was allocated, then reset to zero; the
                        // handle is closed last, after the ID and SMART queries that still use it.
                        if (propInPtr != IntPtr.Zero) { Marshal.FreeHGlobal(propInPtr); propInPtr = IntPtr.Zero; }
                        if (queryOutPtr != IntPtr.Zero) { Marshal.FreeHGlobal(queryOutPtr); queryOutPtr = IntPtr.Zero; }
                        if (queryDriveLayOutOutPtr != IntPtr.Zero) { Marshal.FreeHGlobal(queryDriveLayOutOutPtr); queryDriveLayOutOutPtr = IntPtr.Zero; }
                        if (geoOutPtr != IntPtr.Zero) { Marshal.FreeHGlobal(geoOutPtr); geoOutPtr = IntPtr.Zero; }
                        driveHandle.Close();
                    }
                }
            }

            // Drives that opened appear in ascending drive-number order, each with whatever its
            // queries managed to fill in.
            return d;
        }



        /// <summary>
        /// 使用分区的GUID，来确定这个GUID对应的盘符路径。同时给出其他参数
        /// </summary>
        /// <param name="inputGUID"></param>
        /// <param name="thedriveLetter"></param>
        /// <param name="driveFormat"></param>
        /// <param name="driveIsReady"></param>
        /// <param name="AvailableFreeSpace"></param>
        /// <param name="TotalFreeSpace"></param>
        /// <param name="TotalSize"></param>
        public static void GetDriveVolumeDetailByGUID(Guid inputGUID, out string thedriveLetter, out string driveFormat, out bool driveIsReady,
          out long AvailableFreeSpace, out long TotalFreeSpace, out long TotalSize)
        {
            // Outputs are preset so every out parameter is assigned even when no drive root maps
            // to the GUID: empty strings, false and zeros.
            thedriveLetter = driveFormat = string.Empty;
            driveIsReady = false;
            AvailableFreeSpace = TotalFreeSpace = TotalSize = 0;


            // Fully qualified because the nested DriveInfo class hides System.IO.DriveInfo inside
            // this type; this lists logical drive roots, not physical disks.
            var drives = System.IO.DriveInfo.GetDrives();
            foreach (var d in drives)
            {
                bool flag = false;
                string driveRootDirectory = d.RootDirectory.FullName;    //path format should C:\
                // 1024 characters leaves ample room for a volume GUID path; the capacity is passed
                // as the buffer length in characters.
                StringBuilder volume = new(1024);
                // For a root such as C:\ this yields a path of the form \\?\Volume{...}\ with the
                // volume GUID in braces; roots that cannot be resolved return false and are
                // ignored.
                flag = GetVolumeNameForVolumeMountPointW(driveRootDirectory, volume, (uint)volume.Capacity);
                if (flag)
                {
                    string volumeGUIDString = volume.ToString();
                    // Takes the text from the first { through the first } after it, braces
                    // included, which is a form the Guid constructor accepts.
                    int startIndex = volumeGUIDString.IndexOf('{');
                    int EndIndex = volumeGUIDString.IndexOf('}', startIndex) + 1;
                    if (startIndex >= 0 && EndIndex > startIndex)
                    {
                        string volumeGUID = volumeGUIDString.Substring(startIndex, EndIndex - startIndex);
                        Guid volumeGUIDGUID = new(volumeGUID);
                        // There is no break, so if more than one root maps to the same GUID, the
                        // last one in GetDrives order supplies the outputs.
                        if (inputGUID == volumeGUIDGUID)
                        {
                            thedriveLetter = driveRootDirectory;
                            driveIsReady = d.IsReady;
                            // Format and sizes are read only when IsReady is true, because reading
                            // them from a drive that is not ready throws; otherwise they keep
                            // their empty and zero presets while thedriveLetter and driveIsReady
                            // are still set.
                            if (driveIsReady)
                            {
                                driveFormat = d.DriveFormat;
                                AvailableFreeSpace = d.AvailableFreeSpace;
                                TotalFreeSpace = d.TotalFreeSpace;
                                TotalSize = d.TotalSize;
                            }

                        }
                    }

                }
            }
        }


        /// <summary>
        /// 使用分区的GUID，来确定这个GUID对应的盘符路径
        /// </summary>
        /// <param name="inputGUID"></param>
        /// <returns></returns>
        public static string GetDriveLetterFreeSpace(Guid inputGUID)
        {
            // Uses the same root-to-volume-GUID matching as GetDriveVolumeDetailByGUID, but
            // returns the first matching root path such as C:\ at once, or an empty string when
            // none matches; it reads no size or free-space figures.
            var drives = System.IO.DriveInfo.GetDrives();
            foreach (var d in drives)
            {
                bool flag = false;
                string driveRootDirectory = d.RootDirectory.FullName;    //path format should C:\
                StringBuilder volume = new(1024);
                flag = GetVolumeNameForVolumeMountPointW(driveRootDirectory, volume, (uint)volume.Capacity);
                if (flag)
                {
                    string volumeGUIDString = volume.ToString();
                    int startIndex = volumeGUIDString.IndexOf('{');
                    int EndIndex = volumeGUIDString.IndexOf('}', startIndex) + 1;
                    if (startIndex >= 0 && EndIndex > startIndex)
                    {
                        string volumeGUID = volumeGUIDString.Substring(startIndex, EndIndex - startIndex);
                        Guid volumeGUIDGUID = new(volumeGUID);
                        if (inputGUID == volumeGUIDGUID)
                        {
                            return driveRootDirectory;
                        }
                    }

                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取这个设备的“设备ID信息”
        /// </summary>
        /// <param name="TheHandle">设备的句柄</param>
        /// <param name="table">包含获取到的数据</param>
        /// <returns></returns>
        public static bool GetIDBuffer(SafeFileHandle TheHandle, ref byte[] table)
        {
            // Length of the Identify Controller data requested and copied back; it equals the size
            // of Buffer in STORAGE_QUERY_WITH_BUFFER, so the whole reply fits in the struct.
            uint maximumUiSize = 4096;
            // Adapter-level protocol-specific query for NVMe Identify with the controller CNS
            // value; ProtocolDataOffset is measured from the start of the protocol data struct,
            // and setting it to that struct's own size places the returned data at Buffer, which
            // follows it directly.
            STORAGE_QUERY_WITH_BUFFER query = new()
            {
                storage_property_query = {
                    PropertyId = STORAGE_PROPERTY_ID.StorageAdapterProtocolSpecificProperty,
                    QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery,
                },
                storage_protocol_specific_data = {

                     ProtocolType = STORAGE_PROTOCOL_TYPE.ProtocolTypeNvme,
                     DataType = (uint)STORAGE_PROTOCOL_NVME_DATA_TYPE.NVMeDataTypeIdentify,
                     ProtocolDataRequestValue = (uint)NVME_IDENTIFY_CNS_CODES.NVME_IDENTIFY_CNS_CONTROLLER,
                     ProtocolDataRequestSubValue = 0,
                     ProtocolDataOffset = (uint)Marshal.SizeOf<STORAGE_PROTOCOL_SPECIFIC_DATA>(), // The Data buffer location (leave it at the defaults!)
                     ProtocolDataLength = maximumUiSize,
                }
            };
            // The marshaled size covers the header, the protocol data and the full 4096-byte
            // Buffer, and it is used as both input and output length so one allocation serves both
            // directions.
            int size = Marshal.SizeOf(typeof(STORAGE_QUERY_WITH_BUFFER));

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(query, ptr, false);

            try
            {
                // Input and output point at the same block, and the reply is read back from it;
                // nothing from the request survives in managed memory except what is re-marshaled
                // below.
                bool ProtocolSpecificSuccess = DeviceIoControl(TheHandle, IOCTL_STORAGE_QUERY_PROPERTY, ptr, size, ptr, size,
                  out uint resultReturn, IntPtr.Zero);
                if (!ProtocolSpecificSuccess)
                {
                    // The finally block still frees the unmanaged block on this early return.
                    return false;
                }
                // Marshaling back builds a new 4096-byte managed Buffer array from the unmanaged
                // data.
                query = ((STORAGE_QUERY_WITH_BUFFER)Marshal.PtrToStructure(ptr, typeof(STORAGE_QUERY_WITH_BUFFER)));
                // Copies all 4096 bytes into the caller's array, which must therefore be at least
                // that long; table is passed by ref but is filled in place rather than replaced.
                Array.Copy(query.Buffer, table, maximumUiSize);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return true;
        }

        /// <summary>
        /// 把原始数据，转换到可视数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="IsGetRaw"></param>
        /// <returns></returns>
        public static DriveID ParseDriveIDdata(byte[] data, bool IsGetRaw)
        {
            // Each field reads an inclusive byte range of the Identify Controller data at the
            // offsets of the NVMe layout, with multi-byte numbers taken as little-endian.
            // Bit-field fields always come out as padded binary with a (Binary) prefix whatever
            // IsGetRaw says, the temperature thresholds go through the Kelvin-to-Celsius
            // conversion, and unit suffixes are appended to the number text. Sixteen-byte fields
            // such as TotalNVMCapacity keep only their low 64 bits. The array must hold at least
            // 1806 bytes because the last range ends at index 1805.
            return new DriveID()
            {
                PciVendorId = ExtractDataFromBytes(data, 0, 1, IsGetRaw),
                PciSubsystemVendorId = ExtractDataFromBytes(data, 2, 3, IsGetRaw),
                SerialNumber = GetStringFromBytes(data, 4, 23, IsGetRaw),
                ModelNumber = GetStringFromBytes(data, 24, 63, IsGetRaw),
                FirmwareRevision = GetStringFromBytes(data, 64, 71, IsGetRaw),
                RecommendedArbitrationBurst = ExtractDataFromBytes(data, 72, 72, IsGetRaw),
                IeeeOuiIdentifier = ExtractDataFromBytes(data, 73, 75, IsGetRaw),
                ControllerMultiPathIOandNamespaceSharingCapabilities = "(Binary) " + ExtractDataFromBytesToBinary(data, 76, 76, true),
                MaxDataTransferSize = ExtractDataFromBytes(data, 77, 77, IsGetRaw),
                ControllerId = ExtractDataFromBytes(data, 78, 79, IsGetRaw),
                Version = ExtractDataFromBytesForNVMEversion(data, 80, 83, IsGetRaw),
                Rtd3ResumeLatency = ExtractDataFromBytes(data, 84, 87, IsGetRaw) + " μs",
                Rdt3EntryLatency = ExtractDataFromBytes(data, 88, 91, IsGetRaw) + " μs",
                OptionalAsynchronousEventsSupported = "(Binary) " + ExtractDataFromBytesToBinary(data, 92, 95, true),
                ControllerAttributes = "(Binary) " + ExtractDataFromBytesToBinary(data, 96, 99, true),
                ReadRecoveryLevelsSupported = "(Binary) " + ExtractDataFromBytesToBinary(data, 100, 101, true),
                ControllerType = ExtractDataFromBytes(data, 111, 111, IsGetRaw),
                FRUGloballyUniqueIdentifier = ExtractDataFromBytes(data, 112, 127, IsGetRaw),
                CommandRetryDelayTime1 = ExtractDataFromBytes(data, 128, 129, IsGetRaw),
                CommandRetryDelayTime2 = ExtractDataFromBytes(data, 130, 131, IsGetRaw),
                CommandRetryDelayTime3 = ExtractDataFromBytes(data, 132, 133, IsGetRaw),
                ReservedforNVMeManagementInterface = ExtractDataFromBytes(data, 240, 252, IsGetRaw),
                NVMSubsystemReport = "(Binary) " + ExtractDataFromBytesToBinary(data, 253, 253, true),
                VPDWriteCycleInformation = "(Binary) " + ExtractDataFromBytesToBinary(data, 254, 254, true),
                ManagementEndpointCapabilities = "(Binary) " + ExtractDataFromBytesToBinary(data, 255, 255, true),
                OptionalAdminCommandSupport = "(Binary) " + ExtractDataFromBytesToBinary(data, 256, 257, true),
                AbortCommandLimit = ExtractDataFromBytes(data, 258, 258, IsGetRaw),
                AsynchronousEventRequestLimit = ExtractDataFromBytes(data, 259, 259, IsGetRaw),
                FirmwareUpdates = "(Binary) " + ExtractDataFromBytesToBinary(data, 260, 260, true),
                LogPageAttributes = "(Binary) " + ExtractDataFromBytesToBinary(data, 261, 261, true),
                ErrorLogPageEntries = ExtractDataFromBytes(data, 262, 262, IsGetRaw),
                NumberofPowerStatesSupport = ExtractDataFromBytes(data, 263, 263, IsGetRaw),
                AdminVendorSpecificCommandConfiguration = "(Binary) " + ExtractDataFromBytesToBinary(data, 264, 264, true),
                AutonomousPowerStateTransitionAttributes = "(Binary) " + ExtractDataFromBytesToBinary(data, 265, 265, true),
                WarningCompositeTemperatureThreshold = CalSMARTtemperature(data, 266, 267, IsGetRaw),
                CriticalCompositeTemperatureThreshold = CalSMARTtemperature(data, 268, 269, IsGetRaw),
                MaximumTimeforFirmwareActivation = ExtractDataFromBytes(data, 270, 271, IsGetRaw) + " x100 μs",
                HostMemoryBufferPreferredSize = ExtractDataFromBytes(data, 272, 275, IsGetRaw) + " x4 KB",
                HostMemoryBufferMinimumSize = ExtractDataFromBytes(data, 276, 279, IsGetRaw) + " x4 KB",
                TotalNVMCapacity = ExtractDataFromBytes(data, 280, 295, IsGetRaw) + " bytes",
                UnallocatedNVMCapacity = ExtractDataFromBytes(data, 296, 311, IsGetRaw) + " bytes",
                ReplayProtectedMemoryBlockSupport = "(Binary) " + ExtractDataFromBytesToBinary(data, 312, 315, true),
                ExtendedDeviceSelftestTime = ExtractDataFromBytes(data, 316, 317, IsGetRaw),
                DeviceSelftestOptions = "(Binary) " + ExtractDataFromBytesToBinary(data, 318, 318, true),
                FirmwareUpdateGranularity = ExtractDataFromBytes(data, 319, 319, IsGetRaw) + " x4 KB",
                KeepAliveSupport = ExtractDataFromBytes(data, 320, 321, IsGetRaw),
                HostControlledThermalManagementAttributes = "(Binary) " + ExtractDataFromBytesToBinary(data, 322, 323, true),
                MinimumThermalManagementTemperature = CalSMARTtemperature(data, 324, 325, IsGetRaw),
                MaximumThermalManagementTemperature = CalSMARTtemperature(data, 326, 327, IsGetRaw),
                SanitizeCapabilities = "(Binary) " + ExtractDataFromBytesToBinary(data, 328, 331, true),
                HostMemoryBufferMinimumDescriptorEntrySize = ExtractDataFromBytes(data, 332, 335, IsGetRaw) + " x4 KB",
                HostMemoryMaximumDescriptorsEntries = ExtractDataFromBytes(data, 336, 337, IsGetRaw),
                NVMSetIdentifierMaximum = ExtractDataFromBytes(data, 338, 339, IsGetRaw),
                EnduranceGroupIdentifierMaximum = ExtractDataFromBytes(data, 340, 341, IsGetRaw),
                ANATransitionTime = ExtractDataFromBytes(data, 342, 342, IsGetRaw),
                AsymmetricNamespaceAccessCapabilities = "(Binary) " + ExtractDataFromBytesToBinary(data, 343, 343, true),
                ANAGroupIdentifierMaximum = ExtractDataFromBytes(data, 344, 347, IsGetRaw),
                NumberofANAGroupIdentifiers = ExtractDataFromBytes(data, 348, 351, IsGetRaw),
                PersistentEventLogSize = ExtractDataFromBytes(data, 352, 355, IsGetRaw) + " x64 KB",
                DomainIdentifier = ExtractDataFromBytes(data, 356, 357, IsGetRaw),
                MaxEnduranceGroupCapacity = ExtractDataFromBytes(data, 368, 383, IsGetRaw),
                SubmissionQueueEntrySize = "(Binary) " + ExtractDataFromBytesToBinary(data, 512, 512, true),
                CompletionQueueEntrySize = "(Binary) " + ExtractDataFromBytesToBinary(data, 513, 513, true),
                MaximumOutstandingCommands = ExtractDataFromBytes(data, 514, 515, IsGetRaw),
                NumberofNamespaces = ExtractDataFromBytes(data, 516, 519, IsGetRaw),
                OptionalNVMCommandSupport = "(Binary) " + ExtractDataFromBytesToBinary(data, 520, 521, true),
                FusedOperationSupport = "(Binary) " + ExtractDataFromBytesToBinary(data, 522, 523, true),
                FormatNVMAttributes = "(Binary) " + ExtractDataFromBytesToBinary(data, 524, 524, true),
                VolatileWriteCache = "(Binary) " + ExtractDataFromBytesToBinary(data, 525, 525, true),
                AtomicWriteUnitNormal = ExtractDataFromBytes(data, 526, 527, IsGetRaw),
                AtomicWriteUnitPowerFail = ExtractDataFromBytes(data, 528, 529, IsGetRaw),
                IOCommandSetVendorSpecificCommandConfiguration = "(Binary) " + ExtractDataFromBytesToBinary(data, 530, 530, true),
                NamespaceWriteProtectionCapabilities = "(Binary) " + ExtractDataFromBytesToBinary(data, 531, 531, true),
                AtomicCompareWriteUnit = ExtractDataFromBytes(data, 532, 533, IsGetRaw),
                OptionalCopyFormatsSupported = "(Binary) " + ExtractDataFromBytesToBinary(data, 534, 535, true),
                SGLSupport = "(Binary) " + ExtractDataFromBytesToBinary(data, 536, 539, true),
                MaximumNumberofAllowedNamespaces = ExtractDataFromBytes(data, 540, 543, IsGetRaw),
                MaximumDomainNamespaceAttachments = ExtractDataFromBytes(data, 544, 559, IsGetRaw),
                MaximumIOControllerNamespaceAttachments = ExtractDataFromBytes(data, 560, 563, IsGetRaw),
                NVMSubsystemNVMeQualifiedName = GetStringFromBytes(data, 768, 1023, IsGetRaw),
                IOQueueCommandCapsuleSupportedSize = ExtractDataFromBytes(data, 1792, 1795, IsGetRaw) + " x64 bytes",
                IOQueueResponseCapsuleSupportedSize = ExtractDataFromBytes(data, 1796, 1799, IsGetRaw) + " x16 bytes",
                InCapsuleDataOffset = ExtractDataFromBytes(data, 1800, 1801, IsGetRaw) + " x16 bytes",
                FabricsControllerAttributes = "(Binary) " + ExtractDataFromBytesToBinary(data, 1802, 1802, true),
                MaximumSGLDataBlockDescriptors = ExtractDataFromBytes(data, 1803, 1803, IsGetRaw),
                OptionalFabricCommandsSupport = "(Binary) " + ExtractDataFromBytesToBinary(data, 1804, 1805, true)
            };
        }

        /// <summary>
        /// 获取SMART 数据
        /// </summary>
        /// <param name="TheHandle"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static bool GetSMARTBuffer(SafeFileHandle TheHandle, ref byte[] table)
        {
            // Requested length of the health information log page; only this many bytes of the
            // 4096-byte Buffer are copied out.
            uint maximumUiSize = 512;
            STORAGE_QUERY_WITH_BUFFER singleNode;
            singleNode = new STORAGE_QUERY_WITH_BUFFER();
            // query is a copy of the default struct value in singleNode, so the field assignments
            // below change query only.
            STORAGE_QUERY_WITH_BUFFER query = singleNode;
            // Same adapter protocol-specific query as GetIDBuffer, but with the log-page data type
            // and the health information log identifier as the request value.
            query.storage_property_query.PropertyId = STORAGE_PROPERTY_ID.StorageAdapterProtocolSpecificProperty;
            query.storage_property_query.QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery;
            query.storage_protocol_specific_data.ProtocolType = STORAGE_PROTOCOL_TYPE.ProtocolTypeNvme;
            query.storage_protocol_specific_data.DataType = (uint)STORAGE_PROTOCOL_NVME_DATA_TYPE.NVMeDataTypeLogPage;
            query.storage_protocol_specific_data.ProtocolDataRequestValue = (uint)NVME_Log_Page_Identifier.NVME_LOG_PAGE_HEALTH_INFO;
            query.storage_protocol_specific_data.ProtocolDataRequestSubValue = 0; // The low order 32 bits of the offset within the Identify data structure (we want the entire thing!)
            query.storage_protocol_specific_data.ProtocolDataOffset = (uint)Marshal.SizeOf(query.storage_protocol_specific_data); // Fill at 'Data' in the structure
            query.storage_protocol_specific_data.ProtocolDataLength = maximumUiSize;

            // The size includes the full 4096-byte Buffer even though only 512 bytes are
            // requested, so one struct layout serves both the Identify and the log-page query.
            int size = Marshal.SizeOf(typeof(STORAGE_QUERY_WITH_BUFFER));

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(query, ptr, false);

            try
            {
                // As in GetIDBuffer, the same block is both input and output, and the log data is
                // expected in Buffer right after the protocol data header.
                bool ProtocolSpecificSuccess = DeviceIoControl(TheHandle, IOCTL_STORAGE_QUERY_PROPERTY, ptr, size, ptr, size,
                  out uint resultReturn, IntPtr.Zero);
                if (!ProtocolSpecificSuccess)
                {
                    // The finally block frees the unmanaged block on this early return as well.
                    return false;
                }

                query = ((STORAGE_QUERY_WITH_BUFFER)Marshal.PtrToStructure(ptr, typeof(STORAGE_QUERY_WITH_BUFFER)));
                // Copies the first 512 bytes of Buffer into table, which must hold at least 512;
                // the rest of Buffer is ignored.
                Array.Copy(query.Buffer, table, maximumUiSize);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return true;
        }

        /// <summary>
        /// 把数据处理成可以对外显示的信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="IsGetRaw"></param>
        /// <returns></returns>
        public static SmartInfo ParseSMARTInfoData(byte[] data, bool IsGetRaw)
        {
            // Reads the NVMe health log layout: status bytes at 0 and 3 through 6, a temperature
            // word at 1-2, 16-byte counters from 32 to 191, 4-byte times at 192-199 and 216-231,
            // and sensor words from 200 to 215. The 16-byte counters keep only their low 64 bits,
            // and CriticalWarning is passed true, so it always comes out as 8-digit hex, e.g. a
            // value of 4 gives 00000004. Each temperature goes through CalSMARTtemperature, so a
            // sensor reporting 0 shows as an empty string.
            return new SmartInfo()
            {
                CriticalWarning = ExtractDataFromBytes(data, 0, 0, true),
                Temperature = CalSMARTtemperature(data, 1, 2, IsGetRaw),
                AvailableSpare = ExtractDataFromBytes(data, 3, 3, IsGetRaw),
                AvailableSpareThreshold = ExtractDataFromBytes(data, 4, 4, IsGetRaw),
                PercentageUsed = ExtractDataFromBytes(data, 5, 5, IsGetRaw),
                EnduranceGroupCriticalWarningSummary = ExtractDataFromBytes(data, 6, 6, IsGetRaw),
                DataUnitsRead = ExtractDataFromBytes(data, 32, 47, IsGetRaw),
                DataUnitsWritten = ExtractDataFromBytes(data, 48, 63, IsGetRaw),
                HostReadCommands = ExtractDataFromBytes(data, 64, 79, IsGetRaw),
                HostWriteCommands = ExtractDataFromBytes(data, 80, 95, IsGetRaw),
                ControllerBusyTime = ExtractDataFromBytes(data, 96, 111, IsGetRaw),
                PowerCycles = ExtractDataFromBytes(data, 112, 127, IsGetRaw),
                PowerOnHours = ExtractDataFromBytes(data, 128, 143, IsGetRaw),
                UnsafeShutdowns = ExtractDataFromBytes(data, 144, 159, IsGetRaw),
                MediaAndDataIntegrityErrors = ExtractDataFromBytes(data, 160, 175, IsGetRaw),
                NumberOfErrorInformationLogEntries = ExtractDataFromBytes(data, 176, 191, IsGetRaw),
                WarningCompositeTemperatureTime = ExtractDataFromBytes(data, 192, 195, IsGetRaw),
                CriticalCompositeTemperatureTime = ExtractDataFromBytes(data, 196, 199, IsGetRaw),
                TemperatureSensor1 = CalSMARTtemperature(data, 200, 201, IsGetRaw),
                TemperatureSensor2 = CalSMARTtemperature(data, 202, 203, IsGetRaw),
                TemperatureSensor3 = CalSMARTtemperature(data, 204, 205, IsGetRaw),
                TemperatureSensor4 = CalSMARTtemperature(data, 206, 207, IsGetRaw),
                TemperatureSensor5 = CalSMARTtemperature(data, 208, 209, IsGetRaw),
                TemperatureSensor6 = CalSMARTtemperature(data, 210, 211, IsGetRaw),
                TemperatureSensor7 = CalSMARTtemperature(data, 212, 213, IsGetRaw),
                TemperatureSensor8 = CalSMARTtemperature(data, 214, 215, IsGetRaw),
                ThermalManagementTemperature1TransitionCount = ExtractDataFromBytes(data, 216, 219, IsGetRaw),
                ThermalManagementTemperature2TransitionCount = ExtractDataFromBytes(data, 220, 223, IsGetRaw),
                TotalTimeForThermalManagementTemperature1 = ExtractDataFromBytes(data, 224, 227, IsGetRaw),
                TotalTimeForThermalManagementTemperature2 = ExtractDataFromBytes(data, 228, 231, IsGetRaw),
            };
        }


        /// <summary>
        /// 转换GUID为文字
        /// </summary>
        /// <param name="inputGUID"></param>
        /// <returns></returns>
        public static string GetPartitionTypeToString(Guid inputGUID)
        {
            // Guid.ToString() yields the lowercase hyphenated form, so each case must be written
            // in that form to match; any GUID not listed returns Unknown.
            switch (inputGUID.ToString())
            {
                case "ebd0a0a2-b9e5-4433-87c0-68b6b72699c7": return "Data Partition";
                case "00000000-0000-0000-0000-000000000000": return "Entry Unused";

                case "c12a7328-f81f-11d2-ba4b-00a0c93ec93b": return "EFI System Partition";
                case "e3c9e316-0b5c-4db8-817d-f92df00215ae": return "Reserved Partition";
                case "5808c8aa-7e8f-42e0-85d2-e1e90434cfb3": return "Ldm Metadata";
                case "af9b60a0-1431-4f62-bc68-3311714a69ad": return "Ldm Data";
                case "de94bba4-06d1-4d40-a16a-bfd50179d6ac": return "Recovery Partition";
                case "0fc63e75-67c4-4e2b-abc4-9b9c38d7533f": return "Linux Filesystem Partition";
                case "0657fd00-a4a0-424d-bc28-9ecf0c7396f0": return "Linux Swap Partition";
                case "aa31e011-7362-412c-bb1b-0b04bc2d6f86": return "VMware VMFS Partition";
                case "e75caf00-ad9e-4b8c-ab2d-2b86e4039b98": return "Microsoft Storage Spaces Partition";

                // more values see https://docs.microsoft.com/en-us/windows/win32/api/vds/ns-vds-create_partition_parameters
                case "HPFSNTFS": return "NTFS";
                default: return "Unknown"; // Fallback for unknown GUIDs
            }
        }


        // Helper function to dump buffer contents
        private static void DumpBuffer(IntPtr buffer, int size)
        {
            // Copies size bytes out of unmanaged memory and formats them as two-digit hex, 16 per
            // line; e.g. 20 bytes give one line of 16 and a second of 4.
            byte[] data = new byte[size];
            Marshal.Copy(buffer, data, 0, size);
            StringBuilder hexDump = new();
            hexDump.AppendLine("Buffer Dump (Hexadecimal):");
            for (int i = 0; i < data.Length; i++)
            {
                if (i % 16 == 0 && i != 0)
                {
                    hexDump.AppendLine();
                }
                hexDump.AppendFormat("{0:X2} ", data[i]);
            }
        }


        /// <param name="buffer"></param>
        /// <param name="offset">buffer pointer pass to the function has already adust, so the offset should be calulated from the begging of buffer again</param>
        /// <returns></returns>
        private static string? GetStringFromBufferUsingOffset(IntPtr buffer, uint offset)
        {
            //The ProductID field may be null, indicating that no ProductID has been identified. In this case,
            //    ProductIdOffset will be zero. 


            if (offset == 0) { return null; }

            // Reads a null-terminated ANSI string starting offset bytes into the buffer, e.g.
            // offset 64 reads from buffer+64 up to the first zero byte.
            return Marshal.PtrToStringAnsi(IntPtr.Add(buffer, (int)offset));
        }



        /// <summary>
        /// Builds an unsigned little-endian number from the inclusive range begin..finish by
        /// walking from the highest index down and shifting left one byte each step.
        /// </summary>
        private static string ExtractDataFromBytes(byte[] tableArray, int begin, int finish, bool IsGetRaw)
        {
            ulong myULong = 0;
            // Example: 0x34 at begin and 0x12 at finish give 0x1234, returned as 4660, or as
            // 00001234 when raw.
            for (int z = finish; z >= begin; z--)
            {
                // For ranges longer than 8 bytes, the bytes added first (the high ones) are
                // shifted out of the ulong, so a 16-byte field yields only its low 64 bits.
                myULong <<= 8;
                myULong += tableArray[z];
            }
            if (IsGetRaw)
            {
                // X8 pads to at least eight hex digits; larger values print longer, e.g.
                // 0x123456789 gives 123456789.
                return myULong.ToString("X8");
            }
            else
            {
                return myULong.ToString();
            }
        }


        /// <summary>
        /// 转换成二进制
        /// </summary>
        /// <param name="tableArray"></param>
        /// <param name="begin"></param>
        /// <param name="finish"></param>
        /// <param name="IsGetRaw"></param>
        /// <returns></returns>
        private static string ExtractDataFromBytesToBinary(byte[] tableArray, int begin, int finish, bool IsGetRaw)
        {
            // Assembles the same little-endian value as ExtractDataFromBytes, so the leftmost bit
            // of the result belongs to the byte at finish.
            ulong myULong = 0;
            for (int z = finish; z >= begin; z--)
            {
                myULong <<= 8;
                myULong += tableArray[z];
            }

            // Pads to eight bits per byte of the range, e.g. a single byte 0x05 gives 00000101,
            // and 0x01 at begin with 0x80 at finish gives 1000000000000001.
            if (IsGetRaw)
            {
                // 计算应该的二进制长度
                int length = (finish - begin + 1) * 8;

                // 将ulong转换为二进制字符串并补齐长度
                string binaryString = Convert.ToString((long)myULong, 2).PadLeft(length, '0');
                return binaryString;
            }
            else
            {
                // The non-raw branch returns plain decimal; every caller in this class passes
                // true, so the binary form is what appears in DriveID.
                return myULong.ToString();
            }
        }

        /// <summary>
        /// 是专门为版本号设计的。因为版本号本身是特殊的，有特定的格式，包含主版本号、次版本号和修订号。此方法专门用于提取并格式化这种版本信息以便于显示。
        /// </summary>
        /// <param name="tableArray"></param>
        /// <param name="begin"></param>
        /// <param name="finish"></param>
        /// <param name="IsGetRaw"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private static string ExtractDataFromBytesForNVMEversion(byte[] tableArray, int begin, int finish, bool IsGetRaw)
        {
            if (tableArray == null)
            {
                throw new ArgumentNullException(nameof(tableArray), "The byte array cannot be null.");
            }

            // The range check uses finish, but ToUInt32 always reads four bytes from begin, so
            // begin + 3 must also lie within the array; for the 80..83 range both conditions
            // agree.
            if (begin < 0 || finish >= tableArray.Length || begin > finish)
            {
                throw new ArgumentOutOfRangeException("The provided indices are out of bounds.");
            }

            // Use BitConverter to convert the byte range to a UInt32, assuming the data is in little-endian format
            uint versionValue = BitConverter.ToUInt32(tableArray, begin);

            // Extract the major, minor, and tertiary version components
            // The high two bytes are the major version, the second byte is the minor, and the low byte is the tertiary
            int majorVersion = (int)(versionValue >> 16) & 0xFFFF;        // High two bytes as major version
            int minorVersion = (int)(versionValue >> 8) & 0xFF;        // Second byte as minor version
            int tertiaryVersion = (int)versionValue & 0xFF;      // Low byte as tertiary version

            // Format input
            if (IsGetRaw)
            {
                return $"{versionValue:X8}";

            }
            else
            {
                // Create version string in the form of x.x.x
                return $"{majorVersion}.{minorVersion}.{tertiaryVersion}";
            }
        }

        /// <summary>
        /// 从字节数组中提取指定偏移范围的字符串数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="IsGetRaw"></param>
        /// <returns></returns>
        static string GetStringFromBytes(byte[] bytes, int start, int end, bool IsGetRaw)
        {
            // Text mode decodes the range as ASCII and strips NUL characters from both ends only,
            // so any space padding stays; e.g. bytes 'A','B',0,0 give AB, while raw mode gives
            // contiguous uppercase hex pairs such as 41420000.
            if (!IsGetRaw)
            {

                // Use Encoding.ASCII to decode the byte range and then trim any trailing nulls
                return Encoding.ASCII.GetString(bytes, start, end - start + 1).Trim('\0');
            }
            else
            {
                // Convert the specified range of bytes to a hexadecimal string without any separators
                return BitConverter.ToString(bytes, start, end - start + 1).Replace("-", "");
            }
        }

        static string CalSMARTtemperature(byte[] tableArray, int begin, int finish, bool getRaw)
        {
            // Combines two little-endian bytes into a Kelvin value, e.g. 0x3C at begin and 0x01 at
            // finish give 316. A nonzero value becomes Celsius by subtracting 273, so 316 shows as
            // 43, and zero yields an empty string in display mode. Raw mode returns the
            // unconverted Kelvin value as eight hex digits, 0000013C here.
            int myInteger = (tableArray[finish] << 8) + tableArray[begin];
            string stringToReturn = string.Empty;
            if (myInteger != 0)
            {
                stringToReturn = (myInteger - 273).ToString();
            }
            if (getRaw)
            {
                return myInteger.ToString("X8");
            }
            else
            {
                return stringToReturn;
            }
        }

        /// <summary>
        /// Divides by 1024 while the next quotient is still at least 1, stepping one unit name per
        /// division; e.g. 1536 becomes 1.50 KB and 549755813888 becomes 512.00 GB. Values below
        /// 1024, including 0, stay in Bytes. theSize and theUnit return the same number and unit
        /// the string shows, with theSize unrounded.
        /// </summary>
        public static string GetAsBestFitSizeUnit(double size, out double theSize, out string theUnit)
        {
            String[] lstLetter = new String[] { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB" };
            double dblTemp = size / 1024;
            int i = 0;
            while (dblTemp >= 1)
            {
                i++;
                size = dblTemp;
                dblTemp = size / 1024;
            }

            theSize = size;
            theUnit = lstLetter[i];
            return String.Format("{0:0.00} {1}", size, lstLetter[i]);
        }



        /// <summary>
        /// One physical drive as found by Drives. DriveNumber is the N in \\.\PhysicalDriveN, and
        /// DiskGeometryEx and DriveLayout stay default when their queries fail.
        /// </summary>
        public class DriveInfo
        {
            public uint DriveNumber;
            public string? DeviceID;
            public StorageDeviceDescriptor Descriptor { get; set; }
            public DriveID DriveID { get; set; }
            public SmartInfo SmartInfo { get; set; }

            public DISK_GEOMETRY_EX DiskGeometryEx;

            public DRIVE_LAYOUT_INFORMATION_EX DriveLayout;

            /// <summary>
            /// Produces text such as PhysicalDrive0 (512.00 GB) from DiskSize; with zeroed geometry
            /// it reads PhysicalDrive0 (0.00 Bytes).
            /// </summary>
            public override string ToString() { return string.Format("PhysicalDrive{0} ({1})", DriveNumber, GetAsBestFitSizeUnit(DiskGeometryEx.DiskSize, out double theSize, out string theUnit)); }

            /// <summary>
            /// Initialized so Drives can add entries directly; holds GPT partitions and used MBR
            /// partitions in the order the layout lists them.
            /// </summary>
            public List<PartitionInfo> Partitions { get; set; } = new List<PartitionInfo>();



        }

        /// <summary>
        /// Managed copy of the fixed STORAGE_DEVICE_DESCRIPTOR fields plus the decoded strings;
        /// each string stays null when the driver gives no offset for it or the descriptor query
        /// fails.
        /// </summary>
        public class StorageDeviceDescriptor
        {
            public uint Version;
            public uint Size;
            public byte DeviceType;
            public byte DeviceTypeModifier;
            public byte RemovableMedia;
            public byte CommandQueueing;
            public string? VendorId;
            public string? ProductId;
            public string? ProductRevision;
            public string? SerialNumber;
            public STORAGE_BUS_TYPE BusType;
            public uint RawPropertiesLength;
        }

        /// <summary>
        /// Every value is a string formatted by ParseDriveIDdata; all of them stay null when the
        /// Identify query fails or throws, since Drives then keeps the empty instance it created.
        /// </summary>
        public class DriveID
        {
            public string PciVendorId { get; set; }
            public string PciSubsystemVendorId { get; set; }
            public string SerialNumber { get; set; }
            public string ModelNumber { get; set; }
            public string FirmwareRevision { get; set; }

            public string RecommendedArbitrationBurst { get; set; }
            public string IeeeOuiIdentifier { get; set; }
            public string ControllerMultiPathIOandNamespaceSharingCapabilities { get; set; }
            public string MaxDataTransferSize { get; set; }
            public string ControllerId { get; set; }
            public string Version { get; set; }
            public string Rtd3ResumeLatency { get; set; }
            public string Rdt3EntryLatency { get; set; }
            public string OptionalAsynchronousEventsSupported { get; set; }
            public string ControllerAttributes { get; set; }
            public string ReadRecoveryLevelsSupported { get; set; }
            public string ControllerType { get; set; }
            public string FRUGloballyUniqueIdentifier { get; set; }
            public string CommandRetryDelayTime1 { get; set; }
            public string CommandRetryDelayTime2 { get; set; }
            public string CommandRetryDelayTime3 { get; set; }
            public string ReservedforNVMeManagementInterface { get; set; }
            public string NVMSubsystemReport { get; set; }
            public string VPDWriteCycleInformation { get; set; }
            public string ManagementEndpointCapabilities { get; set; }
            public string OptionalAdminCommandSupport { get; set; }
            public string AbortCommandLimit { get; set; }
            public string AsynchronousEventRequestLimit { get; set; }
            public string FirmwareUpdates { get; set; }
            public string LogPageAttributes { get; set; }
            public string ErrorLogPageEntries { get; set; }
            public string NumberofPowerStatesSupport { get; set; }
            public string AdminVendorSpecificCommandConfiguration { get; set; }
            public string AutonomousPowerStateTransitionAttributes { get; set; }
            public string WarningCompositeTemperatureThreshold { get; set; }
            public string CriticalCompositeTemperatureThreshold { get; set; }
            public string MaximumTimeforFirmwareActivation { get; set; }
            public string HostMemoryBufferPreferredSize { get; set; }
            public string HostMemoryBufferMinimumSize { get; set; }
            public string TotalNVMCapacity { get; set; }
            public string UnallocatedNVMCapacity { get; set; }
            public string ReplayProtectedMemoryBlockSupport { get; set; }
            public string ExtendedDeviceSelftestTime { get; set; }
            public string DeviceSelftestOptions { get; set; }
            public string FirmwareUpdateGranularity { get; set; }
            public string KeepAliveSupport { get; set; }
            public string HostControlledThermalManagementAttributes { get; set; }
            public string MinimumThermalManagementTemperature { get; set; }
            public string MaximumThermalManagementTemperature { get; set; }
            public string SanitizeCapabilities { get; set; }
            public string HostMemoryBufferMinimumDescriptorEntrySize { get; set; }
            public string HostMemoryMaximumDescriptorsEntries { get; set; }
            public string NVMSetIdentifierMaximum { get; set; }
            public string EnduranceGroupIdentifierMaximum { get; set; }
            public string ANATransitionTime { get; set; }
            public string AsymmetricNamespaceAccessCapabilities { get; set; }
            public string ANAGroupIdentifierMaximum { get; set; }
            public string NumberofANAGroupIdentifiers { get; set; }
            public string PersistentEventLogSize { get; set; }
            public string DomainIdentifier { get; set; }
            public string MaxEnduranceGroupCapacity { get; set; }
            public string SubmissionQueueEntrySize { get; set; }
            public string CompletionQueueEntrySize { get; set; }
            public string MaximumOutstandingCommands { get; set; }
            public string NumberofNamespaces { get; set; }
            public string OptionalNVMCommandSupport { get; set; }
            public string FusedOperationSupport { get; set; }
            public string FormatNVMAttributes { get; set; }
            public string VolatileWriteCache { get; set; }
            public string AtomicWriteUnitNormal { get; set; }
            public string AtomicWriteUnitPowerFail { get; set; }
            public string IOCommandSetVendorSpecificCommandConfiguration { get; set; }
            public string NamespaceWriteProtectionCapabilities { get; set; }
            public string AtomicCompareWriteUnit { get; set; }
            public string OptionalCopyFormatsSupported { get; set; }
            public string SGLSupport { get; set; }
            public string MaximumNumberofAllowedNamespaces { get; set; }
            public string MaximumDomainNamespaceAttachments { get; set; }
            public string MaximumIOControllerNamespaceAttachments { get; set; }
            public string NVMSubsystemNVMeQualifiedName { get; set; }
            public string IOQueueCommandCapsuleSupportedSize { get; set; }
            public string IOQueueResponseCapsuleSupportedSize { get; set; }
            public string InCapsuleDataOffset { get; set; }
            public string FabricsControllerAttributes { get; set; }
            public string MaximumSGLDataBlockDescriptors { get; set; }
            public string OptionalFabricCommandsSupport { get; set; }
        }

        /// <summary>
        /// String values formatted by ParseSMARTInfoData; all stay null when the health log query
        /// fails or throws, because Drives keeps the empty instance.
        /// </summary>
        public class SmartInfo
        {
            public string CriticalWarning { get; set; }
            public string Temperature { get; set; }
            public string AvailableSpare { get; set; }
            public string AvailableSpareThreshold { get; set; }
            public string PercentageUsed { get; set; }
            public string EnduranceGroupCriticalWarningSummary { get; set; }
            public string DataUnitsRead { get; set; }
            public string DataUnitsWritten { get; set; }
            public string HostReadCommands { get; set; }
            public string HostWriteCommands { get; set; }
            public string ControllerBusyTime { get; set; }
            public string PowerCycles { get; set; }
            public string PowerOnHours { get; set; }
            public string UnsafeShutdowns { get; set; }
            public string MediaAndDataIntegrityErrors { get; set; }
            public string NumberOfErrorInformationLogEntries { get; set; }
            public string WarningCompositeTemperatureTime { get; set; }
            public string CriticalCompositeTemperatureTime { get; set; }
            public string TemperatureSensor1 { get; set; }
            public string TemperatureSensor2 { get; set; }
            public string TemperatureSensor3 { get; set; }
            public string TemperatureSensor4 { get; set; }
            public string TemperatureSensor5 { get; set; }
            public string TemperatureSensor6 { get; set; }
            public string TemperatureSensor7 { get; set; }
            public string TemperatureSensor8 { get; set; }
            public string ThermalManagementTemperature1TransitionCount { get; set; }
            public string ThermalManagementTemperature2TransitionCount { get; set; }
            public string TotalTimeForThermalManagementTemperature1 { get; set; }
            public string TotalTimeForThermalManagementTemperature2 { get; set; }
        }


        /// <summary>
        /// Partition holds the raw entry; the string fields default to empty so unmatched
        /// partitions never carry nulls, and the size fields stay zero unless a ready mounted
        /// volume matched.
        /// </summary>
        public class PartitionInfo
        {
            public PARTITION_INFORMATION_EX Partition;
            public string DriveLetter = string.Empty;
            public string PartitionTypeToString = string.Empty;
            public string DriveFormat = string.Empty;
            public bool DriveIsReady;
            public long AvailableFreeSpace;
            public long TotalFreeSpace;
            public long TotalSize;

        }





        /// <summary>
        /// Log page identifiers sent as ProtocolDataRequestValue when DataType is the log-page
        /// type; GetSMARTBuffer selects the health information page.
        /// </summary>
        public enum NVME_Log_Page_Identifier
        {
            NVME_LOG_PAGE_ERROR_INFO = 0x01,
            NVME_LOG_PAGE_HEALTH_INFO = 0x02,
            NVME_LOG_PAGE_FIRMWARE_SLOT_INFO = 0x03,
            NVME_LOG_PAGE_CHANGED_NAMESPACE_LIST = 0x04,
            NVME_LOG_PAGE_COMMAND_EFFECTS = 0x05,
            NVME_LOG_PAGE_DEVICE_SELF_TEST = 0x06,
            NVME_LOG_PAGE_TELEMETRY_HOST_INITIATED = 0x07,
            NVME_LOG_PAGE_TELEMETRY_CTLR_INITIATED = 0x08,
            NVME_LOG_PAGE_ENDURANCE_GROUP_INFORMATION = 0x09,
            NVME_LOG_PAGE_PREDICTABLE_LATENCY_NVM_SET = 0x0a,
            NVME_LOG_PAGE_PREDICTABLE_LATENCY_EVENT_AGGREGATE = 0x0b,
            NVME_LOG_PAGE_ASYMMETRIC_NAMESPACE_ACCESS = 0x0c,
            NVME_LOG_PAGE_PERSISTENT_EVENT_LOG = 0x0d,
            NVME_LOG_PAGE_LBA_STATUS_INFORMATION = 0x0e,
            NVME_LOG_PAGE_ENDURANCE_GROUP_EVENT_AGGREGATE = 0x0f,
            NVME_LOG_PAGE_RESERVATION_NOTIFICATION = 0x10,
            NVME_LOG_PAGE_SANITIZE_STATUS = 0x11,
            NVME_LOG_PAGE_CHANGED_ZONE_LIST = 0x12,
        }

        /// <summary>
        /// CNS values for the NVMe Identify command, sent as ProtocolDataRequestValue when DataType
        /// is Identify; GetIDBuffer selects the controller data structure.
        /// </summary>
        public enum NVME_IDENTIFY_CNS_CODES
        {
            NVME_IDENTIFY_CNS_SPECIFIC_NAMESPACE = 0x00,
            NVME_IDENTIFY_CNS_CONTROLLER = 0x01,
            NVME_IDENTIFY_CNS_ACTIVE_NAMESPACES = 0x02,
            NVME_IDENTIFY_CNS_DESCRIPTOR_NAMESPACE = 0x03,
            NVME_IDENTIFY_CNS_NVM_SET = 0x04,
            NVME_IDENTIFY_CNS_SPECIFIC_NAMESPACE_IO_COMMAND_SET = 0x05,
            NVME_IDENTIFY_CNS_SPECIFIC_CONTROLLER_IO_COMMAND_SET = 0x06,
            NVME_IDENTIFY_CNS_ACTIVE_NAMESPACE_LIST_IO_COMMAND_SET = 0x07,
            NVME_IDENTIFY_CNS_ALLOCATED_NAMESPACE_LIST = 0x08,
            NVME_IDENTIFY_CNS_ALLOCATED_NAMESPACE = 0x09,
            NVME_IDENTIFY_CNS_CONTROLLER_LIST_OF_NSID = 0x0a,
            NVME_IDENTIFY_CNS_CONTROLLER_LIST_OF_NVM_SUBSYSTEM = 0x0b,
            NVME_IDENTIFY_CNS_PRIMARY_CONTROLLER_CAPABILITIES = 0x0c,
            NVME_IDENTIFY_CNS_SECONDARY_CONTROLLER_LIST = 0x0d,
            NVME_IDENTIFY_CNS_NAMESPACE_GRANULARITY_LIST = 0x0e,
            NVME_IDENTIFY_CNS_UUID_LIST = 0x0F,
            NVME_IDENTIFY_CNS_DOMAIN_LIST = 0x10,
            NVME_IDENTIFY_CNS_ENDURANCE_GROUP_LIST = 0x11,
            NVME_IDENTIFY_CNS_ALLOCATED_NAMSPACE_LIST_IO_COMMAND_SET = 0x12,
            NVME_IDENTIFY_CNS_ALLOCATED_NAMESPACE_IO_COMMAND_SET = 0x13,
            NVME_IDENTIFY_CNS_IO_COMMAND_SET = 0x14,
        };






        /// <summary>
        /// Windows driver documentation: https://msdn.microsoft.com/en-us/library/ff800831.aspx
        /// For additional resources please visit: https://pinvoke.net/default.aspx/Enums/DRIVE_LAYOUT_INFORMATION_EX.html
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct PARTITION_INFORMATION_EX
        {
            /// <summary>
            /// Offsets reproduce the native layout; Mbr and Gpt both sit at offset 32 as a union,
            /// and only the one matching PartitionStyle holds meaningful data, which is why Drives
            /// branches on PartitionStyle before reading either.
            /// </summary>
            [FieldOffset(0)] public PARTITION_STYLE PartitionStyle;
            [FieldOffset(8)] public long StartingOffset;
            [FieldOffset(16)] public long PartitionLength;
            [FieldOffset(24)] public uint PartitionNumber;
            /// <summary>
            /// Marshaled as single bytes to match a one-byte native boolean rather than the default
            /// four-byte Win32 BOOL, keeping the following offsets correct.
            /// </summary>
            [FieldOffset(28)][MarshalAs(UnmanagedType.U1)] public bool RewritePartition;
            [FieldOffset(29)][MarshalAs(UnmanagedType.U1)] public bool IsServicePartition;
            [FieldOffset(32)] public PARTITION_INFORMATION_MBR Mbr;
            [FieldOffset(32)] public PARTITION_INFORMATION_GPT Gpt;
        }


        /// <summary>
        ///  https://pinvoke.net/default.aspx/Structures.PARTITION_INFORMATION_MBR
        /// </summary>
        public struct PARTITION_INFORMATION_MBR
        {
            /// <summary>
            /// Sequential layout: the one-byte type and two one-byte flags come first, then
            /// HiddenSectors after alignment, then the 16-byte PartitionId that Drives passes to
            /// the volume lookup.
            /// </summary>
            public PARTITION_TYPE PartitionType;
            [MarshalAs(UnmanagedType.U1)] public bool BootIndicator;
            [MarshalAs(UnmanagedType.U1)] public bool RecognizedPartition;
            public uint HiddenSectors;
            public Guid PartitionId;
        }
        /// <summary>
        /// /****
        /// *    @Source : https://pinvoke.net/default.aspx/Structures/PARTITION_INFORMATION_GPT.html    
        /// ***/
        /// </summary>

        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
        public struct PARTITION_INFORMATION_GPT
        {
            [FieldOffset(0)] public Guid PartitionType;
            [FieldOffset(16)] public Guid PartitionId;
            [FieldOffset(32)] public PartitionAttribute Attributes;
            /// <summary>
            /// Name is a fixed 36-character UTF-16 field because of CharSet.Unicode; the managed
            /// string ends at the first NUL inside it.
            /// </summary>
            [FieldOffset(40)][MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)] public string? Name;
        }

        [Flags]
        public enum PartitionAttribute : ulong
        {
            /// <summary>
            /// Flags for the 64-bit GPT attribute field at offset 32; the low bit and the top four
            /// bits are named, and any other bit set by the disk passes through unnamed.
            /// </summary>
            PlatformRequired = 0x0000000000000001,
            NoDriveLetter = 0x8000000000000000,
            Hidden = 0x4000000000000000,
            ShadowCopy = 0x2000000000000000,
            ReadOnly = 0x1000000000000000
        }











        /// <summary>
        /// /****
        /// *    @Source : https://www.ntfs.com/guid-part-types.htm
        /// ***/
        /// </summary>
        public enum PARTITION_TYPE : byte
        {
            /// <summary>
            /// Drives treats an MBR entry with this type as an empty slot and subtracts it from the
            /// stored partition count.
            /// </summary>
            Unused = 0x0,
            FAT12 = 0x1,
            FAT16 = 0x4,
            FAT16Extended = 0x5,
            /// <summary>
            /// NTFS and HPFSNTFS share 7, FAT16Extended and Extended share 5, and Linux and
            /// ReiserFS share 0x83; such members compare equal, and converting one of these values
            /// to text yields only one of its names.
            /// </summary>
            NTFS = 0x7,
            HPFSNTFS = 0x7,
            FAT32 = 0xB,
            FAT32Extended = 0xC,
            Linux = 0x83,
            LinuxSwap = 0x82,
            Extended = 0x5,
            LinuxExtended = 0x85,
            GPTProtective = 0xEE,
            Dynamic = 0x42,
            ReiserFS = 0x83,
            Unknown = 0xFF
        }





        /// <summary>
        /// Declared as long, so this field at offset 0 of PARTITION_INFORMATION_EX spans the eight
        /// bytes up to StartingOffset at 8; Drives acts only on MBR and GPT and skips entries with
        /// any other value.
        /// </summary>
        public enum PARTITION_STYLE : long
        {
            MBR = 0x0,
            GPT = 0x1,
            RAW = 0x2,
        };


        /// <summary>
        /// Four-byte style value used as the first field of DRIVE_LAYOUT_INFORMATION_EX.
        /// </summary>
        public enum DRIVE_STYLE : uint
        {
            MBR = 0,
            GPT = 1,
            RAW = 2,
        };

        /// <summary>
        /// Sequential layout: style, count, the MBR/GPT union, then the first partition entry;
        /// further entries follow contiguously in unmanaged memory, which is why Drives reads them
        /// by pointer arithmetic rather than through this struct.
        /// </summary>
        public struct DRIVE_LAYOUT_INFORMATION_EX
        {
            public DRIVE_STYLE DriveStyle;
            public uint PartitionCount;
            /// <summary>
            /// The union takes the size of its larger member, GPT, so PartitionEntry sits at the
            /// same offset whichever style the disk uses.
            /// </summary>
            public DRIVE_LAYOUT_INFORMATION_UNION DriveLayoutUnion;
            public PARTITION_INFORMATION_EX PartitionEntry;


            [StructLayout(LayoutKind.Explicit)]
            public struct DRIVE_LAYOUT_INFORMATION_UNION
            {
                [FieldOffset(0)] public DRIVE_LAYOUT_INFORMATION_MBR Mbr;
                [FieldOffset(0)] public DRIVE_LAYOUT_INFORMATION_GPT Gpt;
            }
        }
        public struct DRIVE_LAYOUT_INFORMATION_GPT
        {
            public Guid DiskId;
            public long StartingUsableOffset;
            public long UsableLength;
            public uint MaxPartitionCount;
        }
        public struct DRIVE_LAYOUT_INFORMATION_MBR
        {
            public uint Signature;
            public uint CheckSum;
        }

        public struct DISK_GEOMETRY_EX
        {
            public DISK_GEOMETRY Geometry;
            public long DiskSize;
            /// <summary>
            /// One-byte placeholder for the start of any data that follows DiskSize; Drives reads
            /// only Geometry and DiskSize.
            /// </summary>
            public byte Data;

            public struct DISK_GEOMETRY
            {
                public long Cylinders;
                public MEDIA_TYPE MediaType;
                public uint TracksPerCylinder;
                public uint SectorsPerTrack;
                public uint BytesPerSector;
            }
        }


        /// <summary>
        /// Values are implicit, counting up from Unknown = 0, so the declared order must stay fixed
        /// for the native value in DISK_GEOMETRY to map to the right name.
        /// </summary>
        public enum MEDIA_TYPE
        {
            Unknown,
            F5_1Pt2_512,
            F3_1Pt44_512,
            F3_2Pt88_512,
            F3_20Pt8_512,
            F3_720_512,
            F5_360_512,
            F5_320_512,
            F5_320_1024,
            F5_180_512,
            F5_160_512,
            RemovableMedia,
            FixedMedia,
            F3_120M_512,
            F3_640_512,
            F5_640_512,
            F5_720_512,
            F3_1Pt2_512,
            F3_1Pt23_1024,
            F5_1Pt23_1024,
            F3_128Mb_512,
            F3_230Mb_512,
            F8_256_128,
            F3_200Mb_512,
            F3_240M_512,
            F3_32M_512
        }




        /// <summary>
        /// Values are implicit from 0 in declared order, so each member's number depends on its
        /// position in the list.
        /// </summary>
        public enum NVME_FEATURES

        {
            ARBITRATION,
            POWER_MANAGEMENT,
            LBA_RANGE_TYPE,
            TEMPERATURE_THRESHOLD,
            ERROR_RECOVERY,
            VOLATILE_WRITE_CACHE,
            NUMBER_OF_QUEUES,
            INTERRUPT_COALESCING,
            INTERRUPT_VECTOR_CONFIG,
            WRITE_ATOMICITY,
            ASYNC_EVENT_CONFIG,
            AUTONOMOUS_POWER_STATE_TRANSITION,
            HOST_MEMORY_BUFFER,
            TIMESTAMP,
            KEEP_ALIVE,
            HOST_CONTROLLED_THERMAL_MANAGEMENT,
            NONOPERATIONAL_POWER_STATE,
            READ_RECOVERY_LEVEL_CONFIG,
            PREDICTABLE_LATENCY_MODE_CONFIG,
            PREDICTABLE_LATENCY_MODE_WINDOW,
            LBA_STATUS_INFORMATION_REPORT_INTERVAL,
            HOST_BEHAVIOR_SUPPORT,
            SANITIZE_CONFIG,
            ENDURANCE_GROUP_EVENT_CONFIG,
            IO_COMMAND_SET_PROFILE,
            ENHANCED_CONTROLLER_METADATA,
            CONTROLLER_METADATA,
            NAMESPACE_METADATA,
            NVM_SOFTWARE_PROGRESS_MARKER,
            NVM_HOST_IDENTIFIER,
            NVM_RESERVATION_NOTIFICATION_MASK,
            NVM_RESERVATION_PERSISTANCE,
            NVM_NAMESPACE_WRITE_PROTECTION_CONFIG,
            ERROR_INJECTION,
            CLEAR_FW_UPDATE_HISTORY,
            READONLY_WRITETHROUGH_MODE,
            CLEAR_PCIE_CORRECTABLE_ERROR_COUNTERS,
            ENABLE_IEEE1667_SILO,
            PLP_HEALTH_MONITOR,
        };



        /// <summary>
        /// Implicit numbering continues from Unknown = 0, making NVMe 17 and Max 20; BusType in the
        /// descriptor is read straight into this enum, so inserting or reordering members would
        /// change how every value is named.
        /// </summary>
        public enum STORAGE_BUS_TYPE
        {
            Unknown = 0x00,
            SCSI,
            ATAPI,
            ATA,
            IEEE1394,
            SSA,
            FibreChannel,
            USB,
            RAID,
            iSCSI,
            SAS,
            SATA,
            SD,
            MMC,
            Virtual,
            FileBackedVirtual,
            Spaces,
            NVMe,
            SCM,
            UFS,
            Max,
            MaxReserved = 0x7F
        }


        /// <summary>
        /// After StorageAdapterCryptoProperty the numbering jumps to 48, and the following members
        /// count up from there, which makes StorageAdapterProtocolSpecificProperty 49, the value
        /// both NVMe queries send.
        /// </summary>
        public enum STORAGE_PROPERTY_ID : int
        {
            StorageDeviceProperty = 0,
            StorageAdapterProperty,
            StorageDeviceIdProperty,
            StorageDeviceUniqueIdProperty,
            StorageDeviceWriteCacheProperty,
            StorageMiniportProperty,
            StorageAccessAlignmentProperty,
            StorageDeviceSeekPenaltyProperty,
            StorageDeviceTrimProperty,
            StorageDeviceWriteAggregationProperty,
            StorageDeviceDeviceTelemetryProperty,
            StorageDeviceLBProvisioningProperty,
            StorageDevicePowerProperty,
            StorageDeviceCopyOffloadProperty,
            StorageDeviceResiliencyProperty,
            StorageDeviceMediumProductType,
            StorageAdapterRpmbProperty,
            StorageAdapterCryptoProperty,
            StorageDeviceIoCapabilityProperty = 48,
            StorageAdapterProtocolSpecificProperty,
            StorageDeviceProtocolSpecificProperty,
            StorageAdapterTemperatureProperty,
            StorageDeviceTemperatureProperty,
            StorageAdapterPhysicalTopologyProperty,
            StorageDevicePhysicalTopologyProperty,
            StorageDeviceAttributesProperty,
            StorageDeviceManagementStatus,
            StorageAdapterSerialNumberProperty,
            StorageDeviceLocationProperty,
            StorageDeviceNumaProperty,
            StorageDeviceZonedDeviceProperty,
            StorageDeviceUnsafeShutdownCount,
            StorageDeviceEnduranceProperty,
            StorageDeviceLedStateProperty,
            StorageDeviceSelfEncryptionProperty,
            StorageFruIdProperty,
            StorageStackProperty,
            StorageAdapterProtocolSpecificPropertyEx,
            StorageDeviceProtocolSpecificPropertyEx
        }

        /// <summary>
        /// Drives and both NVMe queries use PropertyStandardQuery, which asks for the property data
        /// itself rather than only whether it exists.
        /// </summary>
        public enum STORAGE_QUERY_TYPE : int
        {
            PropertyStandardQuery = 0,
            PropertyExistsQuery = 1,
            PropertyMaskQuery = 2,
            PropertyQueryMaxDefined = 3
        }



        /// <summary>
        /// Managed view of the descriptor buffer: the fixed fields followed by a 512-byte
        /// RawDeviceProperties array, whose size also sets how large an output buffer Drives
        /// allocates. The string offsets in it count from the start of this structure in unmanaged
        /// memory.
        /// </summary>
        public struct STORAGE_DEVICE_DESCRIPTOR
        {
            //
            // Sizeof(STORAGE_DEVICE_DESCRIPTOR)
            //
            public uint Version;

            //
            // Total size of the descriptor, including the space for additional data and id strings
            //

            public uint Size;


            //
            // The SCSI-2 device type
            //

            public byte DeviceType;


            //
            // The SCSI-2 device type modifier (if any) - this may be zero
            //

            public byte DeviceTypeModifier;


            //
            // Flag indicating whether the device's media (if any)
            // is removable.  This field should be ignored for media-less
            // devices
            //

            public byte RemovableMedia;


            //
            // Flag indicating whether the device can support mulitple 
            // outstanding commands.  The actual synchronization in this 
            // case is the responsibility of the port driver.
            //

            public byte CommandQueueing;


            //
            // Byte offset to the zero-terminated ascii string containing the device's vendor id string.
            // For devices with no such ID this will be zero
            //

            public uint VendorIdOffset;


            //
            // Byte offset to the zero-terminated ascii string containing the device's product id string.
            // For devices with no such ID this will be zero
            //

            public uint ProductIdOffset;


            //
            // Byte offset to the zero-terminated ascii string containing the device's product revision string.
            // For devices with no such string this will be zero
            //

            public uint ProductRevisionOffset;


            //
            // Byte offset to the zero-terminated ascii string containing the device's serial number.
            // For devices with no serial number this will be zero
            //

            public uint SerialNumberOffset;



            //
            // Contains the bus type (as defined above) of the device.  It should be
            // used to interpret the raw device properties at the end of this structure
            // (if any)
            //

            public STORAGE_BUS_TYPE BusType;




            //
            // The number of bytes of bus-specific data which have been appended to
            // this descriptor
            //

            public uint RawPropertiesLength;




            //
            // Place holder for the first byte of the bus specific property data
            //

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)] public byte[] RawDeviceProperties;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct STORAGE_PROPERTY_QUERY
        {
            /// <summary>
            /// PropertyId and QueryType are plain ints that Drives fills by casting the enums;
            /// Drives also supplies a one-byte AdditionalParameters array to match SizeConst.
            /// </summary>
            public int PropertyId;
            public int QueryType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)] public byte[] AdditionalParameters;
        }
        /// <summary>
        /// Header used inside STORAGE_QUERY_WITH_BUFFER, where the protocol-specific data follows
        /// PropertyId and QueryType directly in place of AdditionalParameters.
        /// </summary>
        public struct STORAGE_PROPERTY_QUERY_withoutAdditionalParameters
        {
            public STORAGE_PROPERTY_ID PropertyId;
            public STORAGE_QUERY_TYPE QueryType;
        }

        /// <summary>
        /// Implicit numbering makes ProtocolTypeNvme 3, the value both NVMe queries set.
        /// </summary>
        public enum STORAGE_PROTOCOL_TYPE : int
        {
            ProtocolTypeUnknown = 0x00,
            ProtocolTypeScsi,
            ProtocolTypeAta,
            ProtocolTypeNvme,
            ProtocolTypeSd,
            ProtocolTypeUfs,
            ProtocolTypeProprietary = 0x7E,
            ProtocolTypeMaxReserved = 0x7F
        }

        /// <summary>
        /// Identify is 1 and LogPage 2 by implicit numbering; the queries cast these to uint for
        /// DataType.
        /// </summary>
        public enum STORAGE_PROTOCOL_NVME_DATA_TYPE : int
        {
            NVMeDataTypeUnknown = 0,
            NVMeDataTypeIdentify,
            NVMeDataTypeLogPage,
            NVMeDataTypeFeature,
            NVMeDataTypeLogPageEx,
            NVMeDataTypeFeatureEx
        }

        /// <summary>
        /// Ten four-byte fields, so its marshaled size is 40 bytes, which is the ProtocolDataOffset
        /// both NVMe queries write; the returned data therefore starts immediately after this
        /// struct.
        /// </summary>
        public struct STORAGE_PROTOCOL_SPECIFIC_DATA
        {
            public STORAGE_PROTOCOL_TYPE ProtocolType;
            public uint DataType;
            public uint ProtocolDataRequestValue;
            public uint ProtocolDataRequestSubValue;
            public uint ProtocolDataOffset;
            public uint ProtocolDataLength;
            public uint FixedProtocolReturnData;
            public uint ProtocolDataRequestSubValue2;
            public uint ProtocolDataRequestSubValue3;
            public uint ProtocolDataRequestSubValue4;
        }
        /// <summary>
        /// One contiguous block that GetIDBuffer and GetSMARTBuffer send and receive: an 8-byte
        /// query header, 40 bytes of protocol data, then the 4096-byte Buffer where the reply
        /// lands, 4144 bytes in all. Its marshaled size is what both methods pass as input and
        /// output length.
        /// </summary>
        public struct STORAGE_QUERY_WITH_BUFFER
        {
            public STORAGE_PROPERTY_QUERY_withoutAdditionalParameters storage_property_query;
            public STORAGE_PROTOCOL_SPECIFIC_DATA storage_protocol_specific_data;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)] public byte[] Buffer;
        }





    }
}
