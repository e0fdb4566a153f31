/*
 * Selects which clock a frequency query reports: current, base or boost.
 */
namespace VelocityX
{
    internal enum NVpower_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE
    {
        NV_GPU_CLOCK_FREQUENCIES_CURRENT_FREQ = 0x00000000,
        NV_GPU_CLOCK_FREQUENCIES_BASE_CLOCK = 0x00000001,
        NV_GPU_CLOCK_FREQUENCIES_BOOST_CLOCK = 0x00000002,
    }

}
