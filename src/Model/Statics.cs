/*
 * Static, process-wide properties shared between pages: a native-sized handle, GPU and SSD-cooler
 * lighting-page flags, a lighting page mapping, and a selected device index.
 */
namespace VelocityX.Model
{
    public class Statics
    {
        public static nint NVMLptr { get; set; }
        public static bool Is_LightingGPU { get; set; }
        public static Pages.PageId TheMapping_LightingPage { get; set; }
        public static bool Has_Gpu_LightingPage_EverBeenOpened { get; set; }
        public static bool Has_SSDcooler_LightingPage_EverBeenOpened { get; set; }
        public static int SelectedDeviceId_inTheSameType { get; set; }
    }
}
