/*
 * The vendor GPU library's entry points: clocks and their offsets, power cap, frame-rate limit,
 * fans, OC scanner, thermal, names, VBIOS and driver info, and I2C transfers to the card's
 * lighting MCU. Every call returns 0 on success. The gpu argument is the card's index among the
 * detected GPUs, as DeviceData.DeviceId_inTheSameType gives it.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace VelocityX.Class
{
    public static class Dlls_Nvidia
    {
        public const string NVpowerDll = "NVpower.dll";
        public const string NvmlDll = "nvml.dll";

        /// <summary>Points the library at one card; non-zero when no card has that index.</summary>
        [DllImport(NVpowerDll)] public static extern int SetupTheTarget(int gpu);

        [DllImport(NVpowerDll, CharSet = CharSet.Ansi)] public static extern int Nvpower_GPU_GetFullName(int gpu, StringBuilder name, int capacity);
        [DllImport(NVpowerDll, CharSet = CharSet.Ansi)] public static extern int Nvpower_GPU_GetVbiosVersionString(int gpu, StringBuilder version, int capacity);
        [DllImport(NVpowerDll, CharSet = CharSet.Ansi)] public static extern int Nvpower_SYS_GetDisplayDriverInfo(out int driverVersion, StringBuilder branch, int capacity);

        /// <param name="clockType">A NVpower_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE value.</param>
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetAllClockFrequencies(int gpu, out uint coreClock, out uint memoryClock, int clockType);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetThermalSettings(int gpu, out int temperature, out int maxTemperature, out int minTemperature);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetDynamicPstatesInfoEx(int gpu, out uint gpuLoad, out uint memoryLoad);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientVoltRailsGetStatus(int gpu, out uint voltage);

        /// <summary>Offsets in kHz.</summary>
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetCoreClockDelta(int gpu, out int current, out int max, out int min);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetMemoryClockDelta(int gpu, out int current, out int max, out int min);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_SetCoreClockDelta(int gpu, int deltaKHz);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_SetMemoryClockDelta(int gpu, int deltaKHz);

        /// <summary>Power limits in percent × 1000 of the default limit.</summary>
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientPowerPoliciesGetInfoStatus(int gpu, out uint defaultLimit, out uint minLimit, out uint maxLimit, out uint currentLimit);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_SetPowerCap(int gpu, uint limit);
        /// <summary>Sets the frame-rate limit (0 for none) and reports the limits in force.</summary>
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetSetFRL(int frameRateLimit, out int current, out int min, out int max);

        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientStartOcScanner(int gpu);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientStopOcScanner(int gpu);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientGetLastOcScannerResults(int gpu);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_OCscanStatusUpdate(out int editId, out byte percentage, out uint state, out uint memoryOC, out uint coreOC);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_GetAllOcConfig(int gpu, out int coreOC, out int memoryOC, out int currentActiveProfile);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientRevertOc(int gpu);

        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientFanCoolersGetInfo(int gpu, out uint fanCount, out uint maxSpeed);
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_ClientFanCoolersGetStatus(int gpu, int fan, out uint speed, out uint min, out uint max);
        [DllImport(NVpowerDll)] public static extern int Nvpower_getFanCoolerControl(int gpu, out uint level, out uint policy);
        /// <summary>Manual fan level in percent.</summary>
        [DllImport(NVpowerDll)] public static extern int Nvpower_GPU_SetCoolerLevels(int gpu, uint level);
        /// <summary>Hands the fans back to the driver's automatic control.</summary>
        [DllImport(NVpowerDll)] public static extern int Nvpower_restoreCoolerSettings(int gpu);

        /// <summary>
        /// Writes data to a register of the I2C device at deviceAddress on the card's bus, at
        /// speed kHz; Nvpower_I2CReadEx_many reads length bytes back from the same kind of register.
        /// </summary>
        [DllImport(NVpowerDll)] public static extern int Nvpower_I2CWriteEx_many(int gpu, int speed, int deviceAddress, byte register, byte[] data, int length);
        [DllImport(NVpowerDll)] public static extern int Nvpower_I2CReadEx_many(int gpu, int speed, int deviceAddress, byte register, [Out] byte[] data, int length);

        [DllImport(NvmlDll)] public static extern int nvmlInit_v2();
        [DllImport(NvmlDll)] public static extern int nvmlDeviceGetHandleByIndex_v2(uint index, out nint device);
        [DllImport(NvmlDll)] public static extern int nvmlDeviceGetPowerUsage(nint device, out uint milliwatts);
        [DllImport(NvmlDll)] public static extern int nvmlDeviceGetPowerManagementDefaultLimit(nint device, out uint milliwatts);
    }
}
