/*
 * Shared page contracts and enums: a timer start/stop interface, LED register addresses, page
 * identifiers and right-pane choices.
 */
namespace VelocityX.Pages
{
    public interface ITimerControl
    {
        void StopTimer();
        void StartTimer();
    }

    /// <summary>
    /// Each read address is its write address with bit 0x80 set, such as 0x02 and 0x82.
    /// </summary>
    public enum LED_Mode_ReadAddress
    {
        back = 0x82,// 130
        front = 0x84,// 132
        logo = 0x8F,// 143
    }

    public enum LED_Mode_WriteAddress
    {
        back = 0x02,// 2
        front = 0x04,// 4
        logo = 0x0F,// 15
    }

    /// <summary>
    /// Three names share 0x85, so converting that value back to a name cannot tell them apart.
    /// </summary>
    public enum LED_Static_ReadAddress
    {
        back_and_logo = 0x85,// 133
        back = 0x85,// 133
        logo = 0x85,// 133
        front = 0x86,// 134
        all_16bytes = 0x90, // 144
    }

    public enum PageId
    {
        None,
        GPU_Perf,
        GPU_Lighting_5090,
        GPU_Lighting_5070,
        GPU_Lighting_5060,
        GPU_Lighting_4090,
        GPU_Lighting_4070,
        GPU_Lighting_4060,
        SSD_Cooler_Perf,
        SSD_Cooler_Lighting,
        SSD_Perf,
        SWLightingEditor,
    }
    public enum RightPage
    {
        none,
        main,
        front,
        back
    }
}
